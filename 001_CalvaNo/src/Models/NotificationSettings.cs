/*
 * Three on/off notification flags, one per kind; each starts false.
 */
namespace CalvaNo.Models
{
    public class NotificationSettings
    {
        public bool ChurchNotificationsYN { get; set; }
        public bool EventNotificationsYN { get; set; }
        public bool PrayerNotificationsYN { get; set; }
    }
}
