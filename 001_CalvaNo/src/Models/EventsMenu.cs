/*
 * An events list holding EventsMenuItem entries, each with an id, title, short description,
 * start-end text, thumbnail URL and attendance flag.
 */
using System.Collections.Generic;

namespace CalvaNo.Models
{
    public class EventsMenu
    {
        public List<EventsMenuItem> MenuItems { get; set; } = new List<EventsMenuItem>();
    }

    public class EventsMenuItem
    {
        public long ID { get; set; }
        public string Title { get; set; }
        public string ShortDesc { get; set; }
        /// <summary>
        /// A single string, not a DateTime.
        /// </summary>
        public string EventStartEnd { get; set; }
        public string EventThumbNailImgURL { get; set; }
        public bool IsAttending { get; set; }
    }
}
