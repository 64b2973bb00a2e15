/*
 * Carries one announcement as exchanged in JSON, each property mapped by Newtonsoft.Json to a
 * short key, so wire names such as dType, pCode and pOdr differ from the property names. It holds
 * no logic: text, contact, publishing and pinning details are plain values, and only ImgNm and
 * NotifID get an initial value.
 */
using System;
using Newtonsoft.Json;

namespace CalvaNo.Models
{
    public class Announcement
    {
        [JsonProperty(PropertyName = "id")]
        public string ID { get; set; }

        [JsonProperty(PropertyName = "dType")]
        public int DocType { get; set; }

        [JsonProperty(PropertyName = "cg")]
        public string CG { get; set; }

        [JsonProperty(PropertyName = "mg")]
        public string MG { get; set; }

        [JsonProperty(PropertyName = "by")]
        public string By { get; set; }

        [JsonProperty(PropertyName = "byImgNm")]
        public string ByImgNm { get; set; }

        /// <summary>
        /// Starts as an empty string, so an instance made in code, or read from JSON that lacks
        /// imgNm, holds "" rather than null.
        /// </summary>
        [JsonProperty(PropertyName = "imgNm")]
        public string ImgNm { get; set; } = "";

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "hasNotif")]
        public bool HasNotif { get; set; }

        [JsonProperty(PropertyName = "notif")]
        public string Notif { get; set; }

        [JsonProperty(PropertyName = "notifID")]
        public string NotifID { get; set; } = "";

        [JsonProperty(PropertyName = "text")]
        public string Text { get; set; }

        [JsonProperty(PropertyName = "actionURL")]
        public string ActionURL { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "phone")]
        public string Phone { get; set; }

        [JsonProperty(PropertyName = "pCode")]
        public int PublishCode { get; set; }

        /// <summary>
        /// When the JSON lacks this key the value stays DateTime.MinValue, and the same holds for
        /// PostUntil.
        /// </summary>
        [JsonProperty(PropertyName = "dtPublished")]
        public DateTime DatePublished { get; set; }

        [JsonProperty(PropertyName = "postUntil")]
        public DateTime PostUntil { get; set; }

        [JsonProperty(PropertyName = "isPinned")]
        public bool IsPinned { get; set; }

        [JsonProperty(PropertyName = "pOdr")]
        public short PinnedOrder { get; set; }
    }
}
