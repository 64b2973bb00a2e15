namespace CalvaNo.Helpers
{
    public static class PDHelper
    {
        /// <summary>
        /// what a feature's Content is (Feature.ContentType)
        /// </summary>
        public enum ContentType
        {
            HyperLink = 1,
            Email = 2,
            Phone = 3
        }

        /// <summary>
        /// the server's feature IDs (Feature.FeatureID)
        /// </summary>
        public enum FeatureIDEnum
        {
            Messages = 1,
            PrayerRequests = 2,
            CCard = 3,
            Events = 4,
            Teams = 5,
            Website = 6,
            Announcements = 7
        }
    }
}
