/*
 * Sets up the application at startup: it lazily opens a shared SQLite database, creates its
 * tables, fills in a missing profile image name, chooses the first page and registers push
 * notifications with OneSignal. An empty Settings.MG leads to the Setup page inside a
 * NavigationPage, and any other value leads to MainPage. Opening a notification later replaces the
 * whole main page with a detail page chosen from the notification's extra data.
 */
using System;
using System.Collections.Generic;
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using CalvaNo.Services;
using CalvaNo.Services.Interfaces;
using CalvaNo.Helpers;
using CalvaNo.Models;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalvaNo
{
    public partial class App : Application
    {
        static SQLiteAsyncConnection localAsyncDB;
        static SQLiteConnection localDB;

        /// <summary>
        /// Created on first access from the platform path of LanviZa.db3, with DateTime values
        /// stored as ticks. If construction throws, the field stays null, null is returned, and the
        /// next access tries again.
        /// </summary>
        public static SQLiteAsyncConnection LocalAsyncDB
        {
            get
            {
                if (localAsyncDB == null)
                {
                    try
                    {
                        localAsyncDB = new SQLite.SQLiteAsyncConnection(
                            DependencyService.Get<ILocalDBHelper>().GetLocalPath("LanviZa.db3")
                            , storeDateTimeAsTicks: true);
                    }
                    catch (Exception)
                    {
                    }
                }
                return localAsyncDB;
            }
        }

        /// <summary>
        /// Uses the same lazy pattern as LocalAsyncDB over the same file but gives a synchronous
        /// connection, so both connections to the one file can be open at once.
        /// </summary>
        public static SQLiteConnection LocalDB
        {
            get
            {
                if (localDB == null)
                {
                    try
                    {
                        localDB = new SQLite.SQLiteConnection(
                            DependencyService.Get<ILocalDBHelper>().GetLocalPath("LanviZa.db3")
                            , storeDateTimeAsTicks: true);
                    }
                    catch (Exception)
                    {
                    }
                }
                return localDB;
            }
        }

        public App()
        {
            InitializeComponent();

            MessagingCenter.Subscribe<Object, NotificationParams>(this, "NotificationData", (sender, p) =>
            {
                var check = ((NavigationPage)((TabbedPage)Current.MainPage).CurrentPage).CurrentPage.GetType().Name == "Notes";
            });

            //Initialize table structures for all Models in the LocalSqlite folder WITHOUT seeding test data
            InitLocalDB.InitTables(false).Wait();
            Settings.SeedWithTestData = false;

            // When no image name is stored, it is derived by stripping the profile picture base
            // URL prefix from ImgURL. If ImgURL is exactly that prefix, the remainder is empty and
            // the default picture name is used.
            if (Settings.ImgName.Length == 0)
            {
                // imgName - was never set
                var name = Settings.ImgURL.Remove(0, Settings.StorageProfPicBaseURL.Length);
                Settings.ImgName = (name.Length == 0 ? Settings.StorageDefaultProfPic : name);
            }

            if (Settings.MG.Length == 0)
            {
                MainPage = new NavigationPage(new Views.Setup());
            }
            else
            {
                MainPage = new Views.MainPage();
            }
            //Remote Push Notification setup
            OneSignal.Current.StartInit(Settings.OneSignalAppID)
                .InFocusDisplaying(OSInFocusDisplayOption.Notification)
                .Settings(new Dictionary<string, bool>
                {
                    {"kOSSettingsKeyAutoPrompt", true}
                })
                .HandleNotificationOpened(HandleNotificationOpened)
                .EndInit();
        }

        /// <summary>
        /// Runs when the user opens a push notification. Notifications without extra data are
        /// ignored. prayerId is checked before announcementId, so a payload carrying both opens the
        /// prayer comments, and a payload with neither leaves the current page in place.
        /// </summary>
        static void HandleNotificationOpened(OSNotificationOpenedResult result)
        {
            OSNotification notification = result.notification;
            if (notification.payload.additionalData == null)
                return;
            if (notification.payload.additionalData.ContainsKey("prayerId"))
            {
                Application.Current.MainPage = new NavigationPage(
                    new Views.PrayerComments(notification.payload.additionalData["prayerId"].ToString()));
            }
            else if (notification.payload.additionalData.ContainsKey("announcementId"))
            {
                Application.Current.MainPage = new NavigationPage(
                    new Views.AnnouncementDetails(notification.payload.additionalData["announcementId"].ToString()));
            }
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

    }
}
