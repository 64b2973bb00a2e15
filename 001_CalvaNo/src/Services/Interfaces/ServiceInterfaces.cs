/*
 * Declares service contracts for local database setup, platform image and sign-in helpers, and one
 * repository per feature area: announcements, comments, churches, events, images, members, sermon
 * notes, notifications, prayers, profile, sermons and teams. Only signatures appear here. Most
 * members return Task and are awaited by callers, while members such as IMemberRepository.Get and
 * Update, IBannedTextRepository and INotificationSettingsRepository return their results directly.
 * The Facebook and Google sign-in contracts report their results through a callback rather than a
 * returned task.
 */
using System;
using System.Threading.Tasks;

namespace CalvaNo.Services.Interfaces
{

    public interface ILocalDBHelper
    {
        string GetLocalPath(string databaseName);
    }

    public interface IInitLocalDB
    {
        Task InitTables(bool seedTables);
    }

    #region repositories

    public interface IAnnouncementsRepository
    {
        Task<Models.Announcement> GetAsync(string id);
        Task<Helpers.ObservableRangeCollection<Models.AnnouncementsMenuItem>> GetMenuAsync();
    }

    public interface IAnnouncementCommentsRepository
    {
        Task DeleteAsync(string id);
        Task<Helpers.ObservableRangeCollection<Models.AnnouncementCommentDisplay>> GetAllAsync(string id);
        Task<string> UpdateAsync(Models.AnnouncementComment data);
    }

    /// <summary>
    /// The admin variant returns its menu grouped under an int key, unlike the flat menu of
    /// IAnnouncementsRepository. Its DeleteAsync also takes an image name along with the id.
    /// </summary>
    public interface IAnnouncementsAdminRepository
    {
        Task DeleteAsync(string id, string imgNm);
        Task<Models.Announcement> GetAsync(string id);
        Task<Helpers.ObservableRangeCollection<Helpers.Grouping<int, Models.AnnouncementsMenuItem>>> GetMenuAsync();
        Task<string> UpdateAsync(Models.Announcement data);
    }

    public interface IBannedTextRepository
    {
        /// <summary>
        /// Synchronous, so text can be checked before submission without awaiting.
        /// </summary>
        bool HasBannedText(string data);
    }

    public interface ICCardRepository
    {
        Task<Models.Connect> GetAsync();
        Task UpdateAsync(Models.Connect data);
    }

    public interface IChurchesRepository
    {
        Task<string> FoundChurchByCodeAsync(string code);
        Task<Models.Church> GetChurchByCGAsync(string cg);
        Task<Models.Church> GetChurchByMGAsync();
        Task<System.Collections.Generic.List<Models.ChurchListItem>> GetChurchesAsync(Models.ChurchSearchParams p);
        Task<Models.Church> GetChurchSettings();
        Task SetChurchSettings(Models.Church data);
    }

    public interface IEventsRepository
    {
        Task<Models.EventsMenu> GetMenuAsync();
        Task<Models.EventDetails> GetEventDetailsAsync(Models.EventsMenuItem mi);
        /// <summary>
        /// Takes its payload as object, so the argument's shape is not fixed by the contract, and
        /// it returns a long.
        /// </summary>
        Task<long> UpdateAttendanceAsync(object data);
    }

    public interface IImageHandler
    {
        Task<System.IO.Stream> GetImageStreamAsync();
        /// <summary>
        /// Width and height are nullable, so either may be omitted.
        /// </summary>
        byte[] ResizeImage(byte[] imageData, float? width, float? height);
    }

    public interface IImageRepository
    {
        Task DeleteImgFromCloudAsync(string imgNm);
        /// <summary>
        /// Each cloud image operation has an overload that also takes a controller name. Only the
        /// Boolean delete overload reports an outcome.
        /// </summary>
        Task<bool> DeleteImgFromCloudAsync(string controllerNm, string imgNm);
        void DeleteLocalImg(string imgNm);
        Task<string> GetImgBlobSasUriAsync(string imgNm);
        Task<string> GetImgBlobSasUriAsync(string controllerNm, string imgNm);
        /// <summary>
        /// Width and height default to null, so callers can pass the stream alone.
        /// </summary>
        byte[] ResizeAndGetImgAsByteArray(System.IO.Stream stream, float? width = null, float? height = null);
        Task SaveToLocalImgAsync(string baseURL, string imgNm);
        Task<string> UploadImgFromByteArrayAsync(byte[] img);
        Task<string> UploadImgFromByteArrayAsync(string controllerNm, byte[] img);
    }

    public interface IMemberRepository
    {
        Task AddToEmailListAsync();
        Task<bool> EmailExists(string email);
        Task ForgotPW(string email);

        /// <summary>
        /// Get and Update are synchronous, while UpdateCloudAsync is a separate awaited call. A
        /// caller that needs both must call each.
        /// </summary>
        Models.Member Get();
        Task<string> GetAppleEmail(string appleUserID);
        Task GetMemberStatsAsync();

        Task<Models.Member> SignInAsync(Models.SignInParams data);

        void Update(Models.Member data);
        Task UpdateCloudAsync(Models.Member data);
    }

    public interface INotesRepository
    {
        Task AddLocalSermonAsync(Models.Sermon data);
        /// <summary>
        /// Delete methods take the sermon id as a string, while the get and update methods take an
        /// int, so callers convert between the two forms.
        /// </summary>
        Task DeleteLocalSermonNotesAsync(string sermonID);
        Task DeleteRemoteSermonNotesAsync(string sermonID);

        Task<Models.Sermon> GetLocalSermonAsync(int sermonID);
        Task<Models.Sermon> GetRemoteSermonAsync(int sermonID);
        Task<System.Collections.Generic.List<Models.SermonNotesDoc>> GetRemoteSermonNotesDocsAsync();
        Task<Models.FileContentResult> GetRemoteSermonNotesPDFByteArrayAsync(int sermonID);
        Task<string> GetSermonVideoURLAsync(Models.Sermon sermon);
        Task<System.Collections.Generic.List<Models.SQLiteSermon>> GetUnsyncedLocalSermonIDsAsync();
        Task<System.Collections.Generic.List<Models.SermonNotesDoc>> GetUnsyncedRemoteSermonNotesDocsAsync();

        Task SyncRemoteSermonNotesDocsAsync();

        Task UpdateLocalNoteAsync(Models.NoteFragment data);
        Task UpdateLocalSermonAsync(Models.SQLiteSermon data);

        Task UpdateLocalSermonNotesModifiedAsync(int sermonID);
        /// <summary>
        /// The long returned by UpdateRemoteSermonNotesAsync has the same type as the ts parameter
        /// here, so it can be passed straight through.
        /// </summary>
        Task UpdateLocalSermonNotesSyncedAsync(int sermonID, long ts);
        Task<long> UpdateRemoteSermonNotesAsync(Models.Sermon data);
    }

    public interface INotificationSettingsRepository
    {
        Models.NotificationSettings Get();
        void Update(Models.NotificationSettings data);
    }

    public interface IOAuthApple
    {
        /// <summary>
        /// Apple sign-in exposes HasOAuth for an availability check and returns its user from an
        /// awaited call. The other two providers instead call back with a user and a string.
        /// </summary>
        bool HasOAuth();
        Task<Models.OAuthUser> LoginAsync();
    }
    public interface IOAuthFaceBook
    {
        void Login(Action<Models.OAuthUser, string> onLoginComplete);
        void Logout();
    }
    public interface IOAuthGoogle
    {
        void Login(Action<Models.OAuthUser, string> onLoginComplete);
        void Logout();
    }

    public interface IPrayersRepository
    {
        Task<string> AddPrayerRequestAsync(Models.Prayer data);
        Task DeleteCommentAsync(string id);
        Task DeletePrayerRequestAsync(string id);

        Task<Helpers.ObservableRangeCollection<Models.PrayersMenuItem>> GetMenuAsync();
        Task<Models.PrayerDisplay> GetPrayerRequestAsync(string id);
        Task<Helpers.ObservableRangeCollection<Models.PrayerCommentDisplay>> GetCommentsAsync(string id);
        Task<string> SubmitPrayerRequestAsync(Models.Prayer data);
        Task<string> UpdateCommentAsync(Models.PrayerComment data);
    }

    public interface IProfileRepository
    {
        /// <summary>
        /// Both child methods work on a list supplied by the caller rather than on repository
        /// state. DeleteChild's idx is an index into that list.
        /// </summary>
        void AddChild(System.Collections.Generic.List<Models.Child> children);
        void DeleteChild(System.Collections.Generic.List<Models.Child> children, int idx);
        Task<Models.Connect> GetAsync();
        Task<Models.ProfileMenu> GetMenuAsync();
        Task UpdateAsync(Models.Connect data);

        Task<string> ClearImgAsync();
        Task<string> GetImgBlobSasUriAsync(string imgNm);
        Task UpdateImgStatusAsync(string imgNm);
        Task<string> UpdateImgAsync();
    }

    public interface ISermonsRepository
    {
        Task<Models.SermonsMenu> GetNewSermonsAsync();
        Task<Models.SermonsMenu> GetSermonsAsync();
        Task InitializeLocalTablesAsync();
        /// <summary>
        /// InitSearch and Search are synchronous, unlike the awaited menu loaders above them.
        /// </summary>
        Models.SermonsMenu InitSearch();
        System.Collections.Generic.List<Models.SermonMenuItem> Search(string searchValue);
    }

    public interface ITeamsRepository
    {
        Task<Models.TeamsMenu> GetMenuAsync();
        Task<Models.TeamDetails> GetTeamDetailsAsync(Models.TeamsMenuItem mi);
        /// <summary>
        /// Takes only an id string, so the new status is not passed by the caller.
        /// </summary>
        Task UpdateTeamMemberStatusAsync(string id);
    }

    #endregion
}
