using System.Collections.Generic;

namespace CalvaNo.Models
{
    public class SermonsMenu
    {
        /// <summary>
        /// Starts empty so a new menu can be bound before any sermons are loaded.
        /// </summary>
        public List<SermonMenuItem> MenuItems { get; set; } = new List<SermonMenuItem>();
        public bool NoMenuData { get; set; }
        public bool HasMenuData { get; set; }
    }
}
