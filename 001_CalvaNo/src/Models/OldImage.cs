using SQLite;

namespace CalvaNo.Models
{
    /// <summary>
    /// No primary key is declared, so SQLite-net stores rows without one and cannot update or
    /// delete by key.
    /// </summary>
    [Table("OldImages")]
    public class OldImage
    {
        /// <summary>
        /// the image file name to retrieve
        /// </summary>
        public string ImgName { get; set; }
    }
}
