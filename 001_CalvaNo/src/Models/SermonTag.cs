using SQLite;

namespace CalvaNo.Models
{
    /// <summary>
    /// A row of the local SQLite table SermonTags. No primary key is declared; the rows are found
    /// and deleted by SermonID.
    /// </summary>
    [Table("SermonTags")]
    public class SermonTag
    {
        public int SermonID { get; set; }
        public string Tag { get; set; }
    }
}
