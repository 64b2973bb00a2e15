/*
 * A church feature row, mapped by sqlite-net to the Features table, with a title, image name,
 * content type code, content and display order.
 */
using Newtonsoft.Json;
using SQLite;

namespace CalvaNo.Models
{
    [Table("Features")]
    public class Feature
    {
        public int ID { get; set; }
        /// <summary>
        /// FeatureID, ContentType and DisplayOrder are bytes, limited to 0 to 255.
        /// </summary>
        public byte FeatureID { get; set; }
        public string Title { get; set; }
        public string ImgName { get; set; }
        public byte ContentType { get; set; }
        public string Content { get; set; }
        public byte DisplayOrder { get; set; }
    }
}
