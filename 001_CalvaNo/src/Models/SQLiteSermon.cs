using SQLite;

namespace CalvaNo.Models
{
    /// <summary>
    /// A row of the local SQLite table Sermons. ID is the server's sermon ID, so it is a primary key
    /// without AutoIncrement: the seeds and inserts write it explicitly (the demo sermon is ID 0).
    /// </summary>
    [Table("Sermons")]
    public class SQLiteSermon
    {
        [PrimaryKey]
        public int ID { get; set; }
        public string CG { get; set; }
        public string Church { get; set; }
        public string Title { get; set; }
        public string SubTitle { get; set; }
        public string DateGiven { get; set; }
        public string FirstNoteIntro { get; set; }
        /// <summary>
        /// seconds since 1970-01-01 UTC
        /// </summary>
        public long UnixTimeStamp { get; set; }
        /// <summary>
        /// 1 when the notes have local changes not yet sent to the server, otherwise 0
        /// </summary>
        public int IsModified { get; set; }
    }
}
