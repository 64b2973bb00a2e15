using System.Collections.Generic;

namespace CalvaNo.Models
{
    public class TeamsMenu
    {
        /// <summary>
        /// Starts empty so an absent list (offline) reads as zero teams rather than null.
        /// </summary>
        public List<TeamsMenuItem> MenuItems { get; set; } = new List<TeamsMenuItem>();
    }
}
