using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;

using CalvaNo.Models;
using CalvaNo.Helpers;
using CalvaNo.Services;
using CalvaNo.Services.Interfaces;


namespace CalvaNo.ViewModels
{
    /// <summary>
    /// Backs the add/edit announcement page; an empty id means a new announcement, otherwise the
    /// stored one is loaded.
    /// </summary>
    class AnnouncementAdminViewModel : BaseViewModel
    {
        #region Fields, Properties, and Constructors
        /****************When adding or editing an Announcement, this is the object binded to the xaml elements*******************/
        Announcement announcement;
        public Announcement Announcement
        {
            get { return announcement; }
            set
            {
                if (Equals(announcement, value))
                    return;

                announcement = value;
                OnPropertyChanged("Announcement");
            }
        }
        /*****************************************
          Lets us know if the schedule dialog is supposed to be showing
        *****************************************/
        bool showScheduleDlg;
        public bool ShowScheduleDlg
        {
            get { return showScheduleDlg; }
            set
            {
                if (showScheduleDlg == value)
                    return;
                showScheduleDlg = value;
                OnPropertyChanged("ShowScheduleDlg");
            }
        }
        /*******************************
         Timespan used when scheduling an announcement (binds to xaml)
       *********************************/
        TimeSpan scheduleTime = DateTime.Now.TimeOfDay;
        public TimeSpan ScheduleTime
        {
            get { return scheduleTime; }
            set
            {
                if (TimeSpan.Equals(scheduleTime, value))
                    return;
                scheduleTime = value;
                OnPropertyChanged("ScheduleTime");
            }
        }
        /*****************************
        Other Fields used by this viewmodel
        *******************************/
        IAnnouncementsAdminRepository _repo = new RepositoryLocator().GetService<IAnnouncementsAdminRepository>();
        string _id;  //Used when editing an already added announcement

        /// <summary>
        /// The id must not be null, since InitializeVM reads its Length to decide between new and
        /// existing.
        /// </summary>
        public AnnouncementAdminViewModel(string id)
        {
            _id = id;  //used to find already added/edited announcement in DB
        }
        #endregion

        #region Methods
        /// <summary>
        /// Removes the current image from the "Announcements" cloud container, then blanks ImgNm so
        /// UploadImgAsync sees no image to delete.
        /// </summary>
        public async Task ClearImgAsync()
        {
            var imgRepo = new RepositoryLocator().GetService<IImageRepository>();
            await imgRepo.DeleteImgFromCloudAsync("Announcements", Announcement.ImgNm);
            Announcement.ImgNm = "";
        }
        //Sets all VM propeties that are used with binding in the xaml
        public async Task InitializeVM()
        {
            // IsBusy is set only around the load; if GetAsync throws, it stays true.
            IsBusy = true;

            //Load Announcement
            if (_id.Length == 0)  //New Announcement
            {
                // A new announcement starts unpublished (PublishCode 0) with no notification and
                // empty contact fields, so later Length checks on them do not hit null.
                Announcement = new Announcement
                {
                    DocType = 4,
                    CG = Settings.ActiveCG,
                    MG = Settings.MG,
                    By = Settings.FirstName + " " + Settings.LastName,
                    ByImgNm = Settings.ImgName,
                    HasNotif = false,
                    ActionURL = "",
                    Email = "",
                    Phone = "",
                    PostUntil = DateTime.Today.AddDays(30),
                    DatePublished = DateTime.Now,
                    PublishCode = 0
                };
            }
            else //Population collections and objects from the DB
                Announcement = await _repo.GetAsync(_id);

            // Reached only after the load completes.
            IsBusy = false;
        }

        //Makes sure the required fields are entered
        public bool IsDataValid()
        {
            // Title, Announcement text and Notification Msg are required; the email is checked
            // through IsValidEmail2 as an extra field validation.
            var vp = new ValidationParams();
            vp.ReqFlds = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("Title", Announcement.Title),
                new KeyValuePair<string, string>("Announcement", Announcement.Text),
                new KeyValuePair<string, string>("Notification Msg", Announcement.Notif)
            }.ToArray();
            vp.FldValidations = new Func<string>[] { () => { return IsValidEmail2(Announcement.Email); } };
            return IsDataValid(vp);
        }

        /// <summary>
        /// Stamps the publish time with the current moment and sets PublishCode 2 before saving,
        /// then leaves the page.
        /// </summary>
        public async Task PublishAsync()
        {
            // DatePublished is overwritten here, so the value set when the announcement was
            // created does not survive publishing.
            Announcement.DatePublished = DateTime.Now;
            Announcement.PublishCode = 2;
            await _repo.UpdateAsync(Announcement);
            BackCommand.Execute(null);
        }
        //Updates Announcemnt object 
        public async Task SaveDraftAsync()
        {
            // Saves without changing PublishCode, so a draft keeps whatever code it already had.
            await _repo.UpdateAsync(Announcement);  //saving the Announcement 
            BackCommand.Execute(null);
        }
        //Marks the announcement as scheduled for publishing at a later date
        public async Task ScheduleAsync()
        {
            // PublishCode 1 marks it scheduled; ScheduleTime is not written to the announcement by
            // this method.
            Announcement.PublishCode = 1;
            await _repo.UpdateAsync(Announcement);
            BackCommand.Execute(null);
        }
        //If user selects a new image, the image is removed from Azure blob storage and the new image is uploaded
        public async Task UploadImgAsync()
        {
            var imgRepo = new RepositoryLocator().GetService<IImageRepository>();
            // A null stream means the user cancelled the picker, and nothing is changed.
            using (var stream = await DependencyService.Get<IImageHandler>().GetImageStreamAsync())
            {
                if (stream != null)  //User selected an image
                {
                    var resizedImg = imgRepo.ResizeAndGetImgAsByteArray(stream);
                    // The old blob is deleted only after resizing succeeds and before the upload;
                    // if the upload fails, ImgNm still names the deleted image.
                    if (Announcement.ImgNm.Length > 0)
                        await imgRepo.DeleteImgFromCloudAsync("Announcements", Announcement.ImgNm);
                    Announcement.ImgNm = await imgRepo.UploadImgFromByteArrayAsync("Announcements", resizedImg);
                }
            }
        }
        #endregion
    }
}
