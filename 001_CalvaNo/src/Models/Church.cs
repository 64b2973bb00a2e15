/*
 * Holds a church's settings: its identity, the parts of its logo location, comment and
 * prayer-approval options, ban and subscription flags, the banned phrases and text, and the
 * features it offers.
 */
using System.Collections.Generic;

namespace CalvaNo.Models
{
    public class Church
    {
        public string CG { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// These three HasNew flags mark that banned text, church data or feature data changed,
        /// each tracked on its own.
        /// </summary>
        public bool HasNewBannedText { get; set; }
        public bool HasNewChurchData { get; set; }
        public bool HasNewFeatureData { get; set; }
        public bool HasLogo { get; set; }
        public bool IsMemberBanned { get; set; }
        public string LogoURL { get; set; }
        public string LogoFile { get; set; }
        public string LogoName { get; set; }
        public string LogoBaseURL { get; set; }
        public string FeatureImgsBaseURL { get; set; }
        public bool ApprovePrayerRequest { get; set; }
        public bool HasAnnouncementComments { get; set; }
        public bool HasPrayerComments { get; set; }
        public bool IsSubscriptionExpired { get; set; }
        public string BannedPhrases { get; set; }
        public string BannedText { get; set; }
        /// <summary>
        /// Starts as an empty list, so it is not null unless a caller assigns null.
        /// </summary>
        public List<Feature> Features { get; set; } = new List<Feature>();

    }
}
