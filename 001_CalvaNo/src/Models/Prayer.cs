using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace CalvaNo.Models
{
    /// <summary>
    /// Every setter raises a change notice only when the value actually differs, so setting the
    /// same value again is silent and bound views do not refresh.
    /// </summary>
    public class Prayer : PrayersMenuItem
    {
        private int _DocType;
        private string _CG;
        private string _MG;
        private DateTime _PostUntil;
        private string _Description;
        private string _EditedDesciption;
        private bool _IsAnonymous;
        private bool _JustStaff;

        /// <summary>
        /// the doctype for the Prayer
        /// </summary>
        [JsonProperty(PropertyName = "dType")]
        public int DocType { get { return this._DocType; } set { if (this._DocType != value) { this._DocType = value; this.NotifyPropertyChanged(Properties.DocType); } } }

        /// <summary>
        /// the church guid for the Prayer
        /// </summary>
        [JsonProperty(PropertyName = "cg")]
        public string CG { get { return this._CG; } set { if (!string.Equals(this._CG, value)) { this._CG = value; this.NotifyPropertyChanged(Properties.CG); } } }

        /// <summary>
        /// member guid for Prayer
        /// </summary>
        [JsonProperty(PropertyName = "mg")]
        public string MG { get { return this._MG; } set { if (!string.Equals(this._MG, value)) { this._MG = value; this.NotifyPropertyChanged(Properties.MG); } } }

        /// <summary>
        /// when the Prayer should no longer be displayed
        /// </summary>
        [JsonProperty(PropertyName = "postUntil")]
        public DateTime PostUntil { get { return this._PostUntil; } set { if (!DateTime.Equals(this._PostUntil, value)) { this._PostUntil = value; this.NotifyPropertyChanged(Properties.PostUntil); } } }

        /// <summary>
        /// the content for the Prayer
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get { return this._Description; } set { if (!string.Equals(this._Description, value)) { this._Description = value; this.NotifyPropertyChanged(Properties.Description); } } }

        /// <summary>
        /// the moderator edited description for the Prayer
        /// </summary>
        [JsonProperty(PropertyName = "editedDesc")]
        public string EditedDesciption { get { return this._EditedDesciption; } set { if (!string.Equals(this._EditedDesciption, value)) { this._EditedDesciption = value; this.NotifyPropertyChanged(Properties.EditedDesciption); } } }

        /// <summary>
        /// whether the prayer is anonymous or not
        /// </summary>
        [JsonIgnore]
        public bool IsAnonymous { get { return this._IsAnonymous; } set { if (this._IsAnonymous != value) { this._IsAnonymous = value; this.NotifyPropertyChanged(Properties.IsAnonymous); } } }

        /// <summary>
        /// whether the prayer is just for staff or not
        /// </summary>
        [JsonProperty(PropertyName = "justStaff")]
        public bool JustStaff { get { return this._JustStaff; } set { if (this._JustStaff != value) { this._JustStaff = value; this.NotifyPropertyChanged(Properties.JustStaff); } } }

    }
}
