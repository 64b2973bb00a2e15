using Newtonsoft.Json;
using SQLite;

namespace CalvaNo.Models
{
    /// <summary>
    /// Stored in the local SQLite table NoteFragments and also sent as JSON; ID and SermonID are
    /// local only and are skipped by JsonIgnore.
    /// </summary>
    [Table("NoteFragments")]
    public class NoteFragment
    {
        /// <summary>
        /// local sqlite row id
        /// 
        /// used as primary key in sqlite db
        /// </summary>
        [PrimaryKey, AutoIncrement]
        [JsonIgnore]
        public long ID { get; set; }

        /// <summary>
        /// The ID for the sermon for the note fragment
        /// </summary>
        [JsonIgnore]
        public int SermonID { get; set; }

        /// <summary>
        /// Order of the note fragment
        /// </summary>
        [JsonProperty(PropertyName = "nOdr")]
        public byte NoteOrder { get; set; }

        /// <summary>
        /// note the idx for the note fragment
        /// </summary>
        [JsonProperty(PropertyName = "fIdx")]
        public byte FragmentIdx { get; set; }

        /// <summary>
        /// actual text value for the note fragment
        /// </summary>
        [JsonProperty(PropertyName = "text")]
        public string Text { get; set; }

        /// <summary>
        /// cached char count for the note fragment text
        /// </summary>
        [JsonProperty(PropertyName = "cCnt")]
        public short CharCount { get; set; }

        /// <summary>
        /// value of the note fragment HasData present item
        /// </summary>
        [JsonProperty(PropertyName = "hasD")]
        public byte HasData { get; set; }

        /// <summary>
        /// font style for the note fragment
        /// </summary>
        [JsonProperty(PropertyName = "fs")]
        public string FontStyle { get; set; }

        /// <summary>
        /// font color for the note fragment
        /// </summary>
        [JsonProperty(PropertyName = "fc")]
        public string FontColor { get; set; }

        /// <summary>
        /// BG color for the note fragment
        /// </summary>
        [JsonProperty(PropertyName = "bgc")]
        public string BGColor { get; set; }

        /// <summary>
        /// FragType for the note fragment
        /// </summary>
        [JsonProperty(PropertyName = "fTyp")]
        public string FragType { get; set; }

    }
}
