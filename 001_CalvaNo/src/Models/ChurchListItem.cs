/*
 * Holds one church in a search result list, with its address, contact and web links, and its
 * distance as a number and as display text.
 */
namespace CalvaNo.Models
{
    public class ChurchListItem
    {
        public string CG { get; set; }
        public string Name { get; set; }
        public string Adr1 { get; set; }
        public string Adr2 { get; set; }
        public string City { get; set; }
        public string LogoURL { get; set; }
        public string Email { get; set; }
        public string GivingURL { get; set; }
        public string WebSiteURL { get; set; }
        public decimal Miles { get; set; }
        /// <summary>
        /// Formats Miles with "F", which uses the culture's default decimal count (two in en-US),
        /// so 3.456 gives "3.46 miles", while 0 or a negative value gives an empty string.
        /// </summary>
        public string MilesToChurch
        {
            get
            {
                if (Miles > 0)
                {
                    return $"{Miles.ToString("F")} miles";
                }
                else
                {
                    return "";
                }
            }
        }
    }
}
