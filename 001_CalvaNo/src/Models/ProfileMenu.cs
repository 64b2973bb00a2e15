using System.Collections.Generic;

namespace CalvaNo.Models
{
    public class ProfileMenu
    {
        public string Name { get; set; }
        public string ProfileURL { get; set; }
        public bool HasProfileImg { get; set; }
        public string CompletedSermons { get; set; }
        /// <summary>
        /// Already constructed, so the menu options can be given with a collection initializer.
        /// </summary>
        public List<MenuOption> MenuItems { get; set; } = new List<MenuOption>();
    }
}
