/*
 * Reads and writes the three notification switches kept in Settings through the
 * NotificationSettings model. Update saves first and then resends the OneSignal tags, because
 * SetRecvNotifTags reads the values from Settings.
 */
using CalvaNo.Helpers;
using CalvaNo.Services.Interfaces;
using CalvaNo.Models;

namespace CalvaNo.Services
{
	public class NotificationSettingsRespository : INotificationSettingsRepository
	{
        public NotificationSettings Get()
		{
			var notifSettings = new NotificationSettings()
			{
				ChurchNotificationsYN = Settings.ChurchNotificationsYN,
				EventNotificationsYN = Settings.EventNotificationsYN,
				PrayerNotificationsYN = Settings.PrayerNotificationsYN,
			};
			return notifSettings;
		}

		public void Update(NotificationSettings data)
        {
			Settings.ChurchNotificationsYN = data.ChurchNotificationsYN;
			Settings.EventNotificationsYN = data.EventNotificationsYN;
			Settings.PrayerNotificationsYN = data.PrayerNotificationsYN;
			Notification.SetRecvNotifTags();
        }
	}
}
