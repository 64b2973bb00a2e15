/*
 * Publishes the user's notification choices from Settings in two forms. SetAppTags stores a string
 * array under "tags" in Application.Current.Properties. SetRecvNotifTags sends OneSignal one key
 * per notification kind, set to "1" or "0".
 */
using System.Collections.Generic;
using Com.OneSignal;
using CalvaNo.Helpers;
using Xamarin.Forms;

namespace CalvaNo.Services
{
	public static class Notification
	{
        public static void SetAppTags()
        {
			var tagList = new List<string>();

			if (Settings.ActiveCG.Length > 0)
				tagList.Add(Settings.ActiveCG);
			if (Settings.MG.Length > 0)
				tagList.Add(Settings.MG);
			if (Settings.EventNotificationsYN)
				tagList.Add("E");
			if (Settings.PrayerNotificationsYN)
			{
				tagList.Add("P");
				// SP is added only when prayer notifications are on and the user is staff, the
				// same rule as the SP entry sent by SetRecvNotifTags.
				if (Settings.IsStaff)
					tagList.Add("SP");
			}
			if (Settings.ChurchNotificationsYN)
				tagList.Add("C");

			Application.Current.Properties["tags"] = tagList.ToArray();
        }
		public static void SetRecvNotifTags()
		{
			//  Set Tags for the Notifications we are going to RECEIVED and not the properties that are arrays.
			var tags = new Dictionary<string, string>() {
				{ "C", (Settings.ChurchNotificationsYN) ? "1" : "0" },
				{ "E", (Settings.EventNotificationsYN) ? "1" : "0" },
				{ "P", (Settings.PrayerNotificationsYN) ? "1" : "0" },
				{ "SP", (Settings.PrayerNotificationsYN && Settings.IsStaff) ? "1" : "0" }
			};

            OneSignal.Current.SendTags(tags);
        }

	}
}
