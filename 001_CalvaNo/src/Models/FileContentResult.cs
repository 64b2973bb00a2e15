/*
 * Holds a file's bytes with its content type and download name.
 */
namespace CalvaNo.Models
{
    public class FileContentResult
    {
        public string ContentType { get; set; }
        public byte[] FileContents { get; set; }
        public string FileDownloadName { get; set; }
    }
}
