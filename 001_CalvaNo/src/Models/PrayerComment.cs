using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace CalvaNo.Models
{
    /// <summary>
    /// A comment on a prayer request (DocType 121), and the change-notifying base of
    /// PrayerCommentDisplay.
    /// </summary>
    public class PrayerComment : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// prayer comment id
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string ID { get; set; }

        /// <summary>
        /// id of the prayer request the comment belongs to
        /// </summary>
        [JsonProperty(PropertyName = "pID")]
        public string ParentID { get; set; }

        [JsonProperty(PropertyName = "dType")]
        public int DocType { get; set; }

        [JsonProperty(PropertyName = "cg")]
        public string CG { get; set; }

        [JsonProperty(PropertyName = "mg")]
        public string MG { get; set; }

        /// <summary>
        /// member guid of the prayer request's owner
        /// </summary>
        [JsonProperty(PropertyName = "pmg")]
        public string PrayerMG { get; set; }

        [JsonProperty(PropertyName = "by")]
        public string By { get; set; }

        [JsonProperty(PropertyName = "byImgURL")]
        public string ByImgURL { get; set; }

        [JsonProperty(PropertyName = "dtCreated")]
        public DateTime DateCreated { get; set; }

        [JsonProperty(PropertyName = "comment")]
        public string Comment { get; set; }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
