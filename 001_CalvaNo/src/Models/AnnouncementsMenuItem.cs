/*
 * Holds one announcement list entry with its author, the author's image name, an image name,
 * title, publish code and publish date; ImgNm alone starts as an empty string rather than null.
 */
using System;

namespace CalvaNo.Models
{
    public class AnnouncementsMenuItem
    {

        public string ID { get; set; }
        public string By { get; set; }
        public string ByImgNm { get; set; }
        public string ImgNm { get; set; } = "";
        public string Title { get; set; }
        public int PublishCode { get; set; }
        public DateTime DatePublished { get; set; }

    }
}
