using System.Collections.Generic;

namespace CalvaNo.Models
{
    /// <summary>
    /// A sermon with its note fragments and tags, built from the Sermons, NoteFragments and
    /// SermonTags rows or read from the server.
    /// </summary>
    public class Sermon
    {
        public int ID { get; set; }
        public string CG { get; set; }
        public string Church { get; set; }
        public string Title { get; set; }
        public string SubTitle { get; set; }
        public string DateGiven { get; set; }
        public string FirstNoteIntro { get; set; }
        public long UnixTimeStamp { get; set; }
        public int IsModified { get; set; }
        /// <summary>
        /// NoteFragments and Tags start empty, because adding a sermon locally iterates both.
        /// </summary>
        public List<NoteFragment> NoteFragments { get; set; } = new List<NoteFragment>();
        public List<string> Tags { get; set; } = new List<string>();
    }
}
