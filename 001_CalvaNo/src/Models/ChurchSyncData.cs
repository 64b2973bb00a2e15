/*
 * Carries church state for syncing: change flags for church, profile and feature data,
 * subscription and prayer approval flags, and the church's identity, logo, banned text and
 * features.
 */
using System.Collections.Generic;

namespace CalvaNo.Models
{
    public class ChurchSyncData
    {
        public bool HasNewChurchData { get; set; }
        public bool HasNewProfileData { get; set; }
        public bool HasNewFeatureData { get; set; }
        public bool IsSubscriptionExpired { get; set; }
        public bool ApprovedPrayerRequest { get; set; }
        public string CG { get; set; }
        public string Name { get; set; }
        public string LogoURL { get; set; }
        public string BannedPhrases { get; set; }
        public string BannedText { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can loop over it without a null check.
        /// </summary>
        public List<Feature> Features { get; set; } = new List<Feature>();
    }
}
