using System.Collections.Generic;

namespace CalvaNo.Models
{
    /// <summary>
    /// A sermon with its note fragments and tags, built from the Sermons, NoteFragments and
    /// SermonTags rows or read from the server.
    /// </summary>
    public class Sermon : SQLiteSermon
    {
        /// <summary>
        /// NoteFragments and Tags start empty, because adding a sermon locally iterates both.
        /// </summary>
        public List<NoteFragment> NoteFragments { get; set; } = new List<NoteFragment>();
        public List<string> Tags { get; set; } = new List<string>();
    }
}
