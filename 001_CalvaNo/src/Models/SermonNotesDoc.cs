/*
 * Server document holding one member's notes for one sermon: the sermon's own fields, its note
 * fragments and its tags, with short JSON names only on the id, type and owner fields.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CalvaNo.Models
{
    /// <summary>
    /// The member's notes for one sermon as stored on the server (DocType 101).
    /// </summary>
    public class SermonNotesDoc
    {
        /// <summary>
        /// "&lt;MG&gt;_sermon_&lt;SermonID&gt;"
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string ID { get; set; }

        [JsonProperty(PropertyName = "dType")]
        public int DocType { get; set; }

        [JsonProperty(PropertyName = "cg")]
        public string CG { get; set; }

        [JsonProperty(PropertyName = "mg")]
        public string MG { get; set; }

        /// <summary>
        /// Properties without JsonProperty serialize under their C# names, so this one is "Email"
        /// and the next "SermonID".
        /// </summary>
        public string Email { get; set; }
        public int SermonID { get; set; }
        public string Church { get; set; }
        public string Title { get; set; }
        public string SubTitle { get; set; }
        public string DateGiven { get; set; }
        public string FirstNoteIntro { get; set; }
        public long UnixTimeStamp { get; set; }
        /// <summary>
        /// Unlike Sermon, these lists have no initializer, so they stay null when the JSON omits
        /// them.
        /// </summary>
        public List<NoteFragment> NoteFragments { get; set; }
        public List<string> Tags { get; set; }
    }
}
