using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace CalvaNo.Models
{
    /// <summary>
    /// A prayer request as listed in the menu, and the change-notifying base of Prayer.
    /// </summary>
    public class PrayersMenuItem : INotifyPropertyChanged
    {
        /// <summary>
        /// The property names Prayer passes to NotifyPropertyChanged.
        /// </summary>
        public static class Properties
        {
            public const string DocType = "DocType";
            public const string CG = "CG";
            public const string MG = "MG";
            public const string PostUntil = "PostUntil";
            public const string Description = "Description";
            public const string EditedDesciption = "EditedDesciption";
            public const string IsAnonymous = "IsAnonymous";
            public const string JustStaff = "JustStaff";
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// prayer request id
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string ID { get; set; }

        /// <summary>
        /// subject of the prayer request
        /// </summary>
        [JsonProperty(PropertyName = "sub")]
        public string Sub { get; set; }

        /// <summary>
        /// name of the member who made the request
        /// </summary>
        [JsonProperty(PropertyName = "by")]
        public string By { get; set; }

        /// <summary>
        /// full URL of the requester's picture
        /// </summary>
        [JsonProperty(PropertyName = "byImgURL")]
        public string ByImgURL { get; set; }

        /// <summary>
        /// when the prayer was requested
        /// </summary>
        [JsonProperty(PropertyName = "dtRequested")]
        public DateTime DateRequested { get; set; }

        protected void NotifyPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
