namespace CalvaNo.Models
{
    /// <summary>
    /// Derives from SQLiteSermon so a selected menu item can be read back as a SQLiteSermon.
    /// </summary>
    public class SermonMenuItem : SQLiteSermon
    {
        /// <summary>
        /// the date shown in the menu, already formatted
        /// </summary>
        public string SortDate { get; set; }
    }
}
