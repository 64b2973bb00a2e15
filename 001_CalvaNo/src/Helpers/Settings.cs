/*
 * Exposes each app setting as a static property that reads and writes a named key in the Settings
 * plugin's preferences store, returning a built-in default while the key has not been stored. Keys
 * come from nameof on the property, except NewChurch, which uses its own key, and PW, which lives
 * in Xamarin.Essentials secure storage instead. Nothing is cached here: each get and set goes to
 * the store, so a value written anywhere is seen by the next read. SermonNotesAPI reads BaseURL on
 * every request, so changing it redirects the calls that follow.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace CalvaNo.Helpers
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters. 
    /// </summary>
    public static class Settings
    {
        #region Global
        /// <summary>
        /// Expression-bodied, so CrossSettings.Current is fetched again on each access rather than
        /// held in a field.
        /// </summary>
        private static ISettings _AppSettings => CrossSettings.Current;

        public static string AppleMobileCallBackURLScheme
        {
            // Returns the built-in scheme until another value is stored under this key.
            get => _AppSettings.GetValueOrDefault(nameof(AppleMobileCallBackURLScheme), "mysnotes-applesignin");
            set => _AppSettings.AddOrUpdateValue(nameof(AppleMobileCallBackURLScheme), value);
        }

        public static string BannedPhrases
        {
            // Empty until a value is stored; callers get the empty string rather than null.
            get => _AppSettings.GetValueOrDefault(nameof(BannedPhrases), string.Empty);
            set => _AppSettings.AddOrUpdateValue(nameof(BannedPhrases), value);
        }
        public static string BannedText
        {
            get => _AppSettings.GetValueOrDefault(nameof(BannedText), string.Empty);
            set => _AppSettings.AddOrUpdateValue(nameof(BannedText), value);
        }
        public static string BaseURL
        {
            get => _AppSettings.GetValueOrDefault(nameof(BaseURL), "https://admin-portal.example");
            set => _AppSettings.AddOrUpdateValue(nameof(BaseURL), value);
        }

        public static bool HasWebViewFormatToolbar
        {
            // Defaults to true, so the toolbar flag is on for a fresh install.
            get => _AppSettings.GetValueOrDefault(nameof(HasWebViewFormatToolbar), true);
            set => _AppSettings.AddOrUpdateValue(nameof(HasWebViewFormatToolbar), value);
        }
        public static string HighlightColor
        {
            // Stored as a hex colour string; the default is yellow.
            get => _AppSettings.GetValueOrDefault(nameof(HighlightColor), "#ffff00");
            set => _AppSettings.AddOrUpdateValue(nameof(HighlightColor), value);
        }
        public static string MutedMsg
        {
            // The built-in text is returned until a different message is stored.
            get => _AppSettings.GetValueOrDefault(nameof(MutedMsg), "You have been muted.  Please contact your church for more information");
            set => _AppSettings.AddOrUpdateValue(nameof(MutedMsg), value);
        }
        public static int SermonsSortCode
        {
            // Returns 1 while nothing has been stored.
            get => _AppSettings.GetValueOrDefault(nameof(SermonsSortCode), 1);
            set => _AppSettings.AddOrUpdateValue(nameof(SermonsSortCode), value);
        }
        public static string StorageAnnouncementImgBaseURL
        {
            // Used as a prefix, so the stored value needs its trailing slash for a file name to be
            // appended directly.
            get => _AppSettings.GetValueOrDefault(nameof(StorageAnnouncementImgBaseURL), "https://storage.example/images/Announcements/");
            set => _AppSettings.AddOrUpdateValue(nameof(StorageAnnouncementImgBaseURL), value);
        }
        public static string StorageProfPicBaseURL
        {
            get => _AppSettings.GetValueOrDefault(nameof(StorageProfPicBaseURL), "https://storage.example/images/ProfilePictures/");
            set => _AppSettings.AddOrUpdateValue(nameof(StorageProfPicBaseURL), value);
        }
        public static string StorageDefaultProfPic
        {
            // A bare file name, meant to be appended to a base URL such as StorageProfPicBaseURL.
            get => _AppSettings.GetValueOrDefault(nameof(StorageDefaultProfPic), "ProfPicPlaceholder.jpg");
            set => _AppSettings.AddOrUpdateValue(nameof(StorageDefaultProfPic), value);
        }
        public static int WebViewFormatToolBarVersionCheckCnt
        {
            // Starts at 1 when nothing has been stored.
            get => _AppSettings.GetValueOrDefault(nameof(WebViewFormatToolBarVersionCheckCnt), 1);
            set => _AppSettings.AddOrUpdateValue(nameof(WebViewFormatToolBarVersionCheckCnt), value);
        }
        #endregion

        #region Church
        public static string ActiveCG
        {
            // String settings in this region default to empty, not null, so a check for an empty
            // string is how callers detect an unset value.
            get => _AppSettings.GetValueOrDefault(nameof(ActiveCG), string.Empty);
            set => _AppSettings.AddOrUpdateValue(nameof(ActiveCG), value);
        }
        public static string CName
        {
            get => _AppSettings.GetValueOrDefault(nameof(CName), string.Empty);
            set => _AppSettings.AddOrUpdateValue(nameof(CName), value);
        }

        public static bool ApprovePrayerRequest
        {
            // The approval and comment switches default to true until a stored value says
            // otherwise.
            get => _AppSettings.GetValueOrDefault(nameof(ApprovePrayerRequest), true);
            set => _AppSettings.AddOrUpdateValue(nameof(ApprovePrayerRequest), value);
        }
        public static bool HasAnnouncementComments
        {
            get => _AppSettings.GetValueOrDefault(nameof(HasAnnouncementComments), true);
            set => _AppSettings.AddOrUpdateValue(nameof(HasAnnouncementComments), value);
        }
        public static bool HasPrayerComments
        {
            get => _AppSettings.GetValueOrDefault(nameof(HasPrayerComments), true);
            set => _AppSettings.AddOrUpdateValue(nameof(HasPrayerComments), value);
        }
        public static bool IsSubscriptionExpired
        {
            // Defaults to false, so a fresh install treats the subscription as current until this
            // is stored as true.
            get => _AppSettings.GetValueOrDefault(nameof(IsSubscriptionExpired), false);
            set => _AppSettings.AddOrUpdateValue(nameof(IsSubscriptionExpired), value);
        }
        public static string LogoName
        {
            get => _AppSettings.GetValueOrDefault(nameof(LogoName), string.Empty);
            set => _AppSettings.AddOrUpdateValue(nameof(LogoName), value);
        }
        #endregion

        #region CGroup
        public static string GuestCG
        {
            // Each of these is its own key; writing one does not change ActiveCG or the others.
            get => _AppSettings.GetValueOrDefault(nameof(GuestCG), string.Empty);
            set => _AppSettings.AddOrUpdateValue(nameof(GuestCG), value);
        }
        public static string HomeCG
        {
            get => _AppSettings.GetValueOrDefault(nameof(HomeCG), string.Empty);
            set => _AppSettings.AddOrUpdateValue(nameof(HomeCG), value);
        }
        public static string MG
        {
            get => _AppSettings.GetValueOrDefault(nameof(MG), string.Empty);
            set => _AppSettings.AddOrUpdateValue(nameof(MG), value);
        }
        #endregion

        #region Person
        public static string FirstName
        {
            // Profile fields default to the empty string, so an unset name reads as empty rather
            // than null.
            get => _AppSettings.GetValueOrDefault(nameof(FirstName), string.Empty);
            set => _AppSettings.AddOrUpdateValue(nameof(FirstName), value);
        }
        public static string LastName
        {
            get => _AppSettings.GetValueOrDefault(nameof(LastName), string.Empty);
            set => _AppSettings.AddOrUpdateValue(nameof(LastName), value);
        }


        public static string Email
        {
            get => _AppSettings.GetValueOrDefault(nameof(Email), string.Empty);
            set => _AppSettings.AddOrUpdateValue(nameof(Email), value);
        }
        public static string Phone
        {
            get => _AppSettings.GetValueOrDefault(nameof(Phone), string.Empty);
            set => _AppSettings.AddOrUpdateValue(nameof(Phone), value);
        }
        public static string ImgName
        {
            get => _AppSettings.GetValueOrDefault(nameof(ImgName), string.Empty);
            set => _AppSettings.AddOrUpdateValue(nameof(ImgName), value);
        }
        public static string ImgURL
        {
            // The default equals the default StorageProfPicBaseURL plus the default
            // StorageDefaultProfPic, but it is a separate key, so changing either of those later
            // does not change this value.
            get => _AppSettings.GetValueOrDefault(nameof(ImgURL), "https://storage.example/images/ProfilePictures/ProfPicPlaceholder.jpg");
            set => _AppSettings.AddOrUpdateValue(nameof(ImgURL), value);
        }
        // Kept in the platform's secure storage, not in the plain app preferences.
        public static string PW
        {
            // Waits synchronously on secure storage; a missing entry comes back as null and is
            // returned as the empty string.
            get => Xamarin.Essentials.SecureStorage.GetAsync(nameof(PW)).GetAwaiter().GetResult() ?? "";
            // A null value is stored as the empty string, so setting null and reading back gives
            // empty.
            set => Xamarin.Essentials.SecureStorage.SetAsync(nameof(PW), value ?? "").GetAwaiter().GetResult();
        }
        public static int AuthMethod
        {
            // Stores the int form of an AuthMethods value, Email until set; readers cast it back
            // to the enum.
            get => _AppSettings.GetValueOrDefault(nameof(AuthMethod), (int)AuthMethods.Email);
            set => _AppSettings.AddOrUpdateValue(nameof(AuthMethod), value);
        }
        public static string AppleUserID
        {
            // Unlike the other string settings this defaults to null, so a read before anything is
            // stored yields null rather than empty.
            get => _AppSettings.GetValueOrDefault(nameof(AppleUserID), default(string));
            set => _AppSettings.AddOrUpdateValue(nameof(AppleUserID), value);
        }

        public static bool IsMarried
        {
            // Defaults to false; SpouseEmail below is a separate key and is not cleared when this
            // changes.
            get => _AppSettings.GetValueOrDefault(nameof(IsMarried), false);
            set => _AppSettings.AddOrUpdateValue(nameof(IsMarried), value);
        }

        public static string SpouseEmail
        {
            get => _AppSettings.GetValueOrDefault(nameof(SpouseEmail), string.Empty);
            set => _AppSettings.AddOrUpdateValue(nameof(SpouseEmail), value);
        }

        public static bool IsMemberModified
        {
            // Defaults to false until something stores true.
            get => _AppSettings.GetValueOrDefault(nameof(IsMemberModified), false);
            set => _AppSettings.AddOrUpdateValue(nameof(IsMemberModified), value);
        }

        public static bool IsAdmin
        {
            // The role flags all default to false, so a fresh install has no elevated role until
            // the stored values are set.
            get => _AppSettings.GetValueOrDefault(nameof(IsAdmin), false);
            set => _AppSettings.AddOrUpdateValue(nameof(IsAdmin), value);
        }
        public static bool IsPastor
        {
            get => _AppSettings.GetValueOrDefault(nameof(IsPastor), false);
            set => _AppSettings.AddOrUpdateValue(nameof(IsPastor), value);
        }
        public static bool IsStaff
        {
            get => _AppSettings.GetValueOrDefault(nameof(IsStaff), false);
            set => _AppSettings.AddOrUpdateValue(nameof(IsStaff), value);
        }
        public static bool IsMuted
        {
            // Defaults to false; MutedMsg holds the text associated with this state.
            get => _AppSettings.GetValueOrDefault(nameof(IsMuted), false);
            set => _AppSettings.AddOrUpdateValue(nameof(IsMuted), value);
        }
        public static string EventLeaderIDs
        {
            // Plain strings with an empty default; how the IDs are separated is left to the code
            // that writes them.
            get => _AppSettings.GetValueOrDefault(nameof(EventLeaderIDs), "");
            set => _AppSettings.AddOrUpdateValue(nameof(EventLeaderIDs), value);
        }
        public static string TeamLeaderIDs
        {
            get => _AppSettings.GetValueOrDefault(nameof(TeamLeaderIDs), "");
            set => _AppSettings.AddOrUpdateValue(nameof(TeamLeaderIDs), value);
        }

        public static string NotifToken
        {
            // Empty until a token has been stored.
            get => _AppSettings.GetValueOrDefault(nameof(NotifToken), string.Empty);
            set => _AppSettings.AddOrUpdateValue(nameof(NotifToken), value);
        }

        #endregion

        #region Notifications
        public static string OneSignalAppID
        {
            get => _AppSettings.GetValueOrDefault(nameof(OneSignalAppID), "YOUR_ONESIGNAL_APP_ID");
            set => _AppSettings.AddOrUpdateValue(nameof(OneSignalAppID), value);
        }

        public static bool ChurchNotificationsYN
        {
            // The notification switches default to true, so a fresh install is opted in until the
            // user turns them off.
            get => _AppSettings.GetValueOrDefault(nameof(ChurchNotificationsYN), true);
            set => _AppSettings.AddOrUpdateValue(nameof(ChurchNotificationsYN), value);
        }

        public static bool EventNotificationsYN
        {
            get => _AppSettings.GetValueOrDefault(nameof(EventNotificationsYN), true);
            set => _AppSettings.AddOrUpdateValue(nameof(EventNotificationsYN), value);
        }

        public static bool PrayerNotificationsYN
        {
            get => _AppSettings.GetValueOrDefault(nameof(PrayerNotificationsYN), true);
            set => _AppSettings.AddOrUpdateValue(nameof(PrayerNotificationsYN), value);
        }

        public static string PrayerGroupNotifTags
        {
            // Empty until tags are stored; the format is decided by the code that writes them.
            get => _AppSettings.GetValueOrDefault(nameof(PrayerGroupNotifTags), string.Empty);
            set => _AppSettings.AddOrUpdateValue(nameof(PrayerGroupNotifTags), value);
        }

        public static string TeamNotifTags
        {
            get => _AppSettings.GetValueOrDefault(nameof(TeamNotifTags), string.Empty);
            set => _AppSettings.AddOrUpdateValue(nameof(TeamNotifTags), value);
        }
        #endregion

        #region Test
        public static bool NewChurch
        {
            // Stored under CNewChurch rather than the property name, so the key stays the same if
            // this property is renamed.
            get => _AppSettings.GetValueOrDefault("CNewChurch", false);
            set => _AppSettings.AddOrUpdateValue("CNewChurch", value);
        }
        public static bool SeedWithTestData
        {
            // Defaults to false, so seeding stays off unless this is stored as true.
            get => _AppSettings.GetValueOrDefault(nameof(SeedWithTestData), false);
            set => _AppSettings.AddOrUpdateValue(nameof(SeedWithTestData), value);
        }
        #endregion
    }
}
