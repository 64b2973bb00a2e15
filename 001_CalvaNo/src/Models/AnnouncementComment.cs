using System;
using Newtonsoft.Json;

namespace CalvaNo.Models
{
    /// <summary>
    /// Comment record exchanged as JSON; the short property names decide the wire keys, so renaming
    /// a C# property is harmless but changing a PropertyName breaks stored and sent documents.
    /// </summary>
    public class AnnouncementComment
    {
        /// <summary>
        /// AnnouncementComment id (PrimaryKey)
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string ID { get; set; }

        /// <summary>
        /// Announcement id
        /// </summary>
        [JsonProperty(PropertyName = "aID")]
        public string AnnouncementID { get; set; }

        /// <summary>
        /// doc type for the document in azure doc db
        /// </summary>
        [JsonProperty(PropertyName = "dType")]
        public int DocType { get; set; }

        /// <summary>
        /// church guid for the announcement comment
        /// </summary>
        [JsonProperty(PropertyName = "cg")]
        public string CG { get; set; }

        /// <summary>
        /// member guid for the announcement comment
        /// </summary>
        [JsonProperty(PropertyName = "mg")]
        public string MG { get; set; }

        /// <summary>
        /// admin member guid for the announcement comment moder
        /// </summary>
        [JsonProperty(PropertyName = "amg")]
        public string AdminMG { get; set; }

        /// <summary>
        /// Member name for the announcement comment
        /// </summary>
        [JsonProperty(PropertyName = "by")]
        public string By { get; set; }

        /// <summary>
        /// ImgNm pointer for the announcement comment
        /// </summary>
        [JsonProperty(PropertyName = "byImgNm")]
        public string ByImgNm { get; set; }

        /// <summary>
        /// when the announcement comment was created or edited
        /// </summary>
        [JsonProperty(PropertyName = "dtCreated")]
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// announcement comment comment
        /// </summary>
        [JsonProperty(PropertyName = "comment")]
        public string Comment { get; set; }

    }

    /// <summary>
    /// Display-only extension of a comment; these three added properties carry no JsonProperty, so
    /// they serialize under their C# names if the object is sent.
    /// </summary>
    public class AnnouncementCommentDisplay : AnnouncementComment
    {
        /// <summary>
        /// Filled by the caller from By and Comment; nothing here keeps it in step when either
        /// changes.
        /// </summary>
        public string ByAndComment { get; set; }

        /// <summary>
        /// Permission flags are plain settable values with no check here; whoever builds the
        /// display object decides them.
        /// </summary>
        public bool CanDelete { get; set; }

        public bool CanEdit { get; set; }
    }

}
