/*
 * Builds a new prayer request from the form. Depending on Settings and the user's roles, it either
 * submits the request for approval or adds it directly. AddPrayerRequest validates the Prayer it
 * is passed, fills in the fields the form does not set, calls the repository and reports each
 * outcome to the page by MessagingCenter message.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

using CalvaNo.Helpers;
using CalvaNo.Models;
using CalvaNo.Services.Interfaces;
using CalvaNo.Services;

namespace CalvaNo.ViewModels
{
    public class PrayerRequestViewModel : BaseAddViewModel
    {
        #region Attributes, Properties, & Commands

        private IPrayersRepository _repo = new RepositoryLocator().GetService<IPrayersRepository>();
        private IBannedTextRepository _bannedTextRepo = new RepositoryLocator().GetService<IBannedTextRepository>();



        public Prayer PrayerRequest { get { return _prayerRequest; } set { SetProperty<Prayer>(ref _prayerRequest, value); } } Prayer _prayerRequest;


        public ICommand AddPrayerRequest { get { return _addPrayerRequest; } set { SetProperty<ICommand>(ref _addPrayerRequest, value); } } ICommand _addPrayerRequest;


        #endregion

        #region Constructors

        public PrayerRequestViewModel()
        {
            PrayerRequest = new Prayer();
            AddPrayerRequest = new Command<Prayer>(async (data) =>
            {
                //Verify data
                if (string.IsNullOrEmpty(data.Sub) || string.IsNullOrEmpty(data.Description))
                {
                    // Both Sub and Description are required; whitespace-only text passes this
                    // check.
                    MessagingCenter.Send(this, "DataRequired");
                }
                else
                {
                    //Check for banned text
                    if (_bannedTextRepo.HasBannedText(data.Sub) || _bannedTextRepo.HasBannedText(data.Description))
                    {
                        MessagingCenter.Send(this, "ProfanityFound");
                    }
                    else
                    {
                        data.DocType = 120;
                        data.CG = Settings.ActiveCG;
                        data.MG = Settings.MG;
                        data.DateRequested = DateTime.Now;
                        // The post lasts 30 days from the request time; a request made on day 1 at
                        // 09:00 stays until day 31 at 09:00.
                        data.PostUntil = data.DateRequested.AddDays(30);

                        if(!data.IsAnonymous)
                        {
                            data.By = Settings.FirstName + " " + Settings.LastName;
                            data.ByImgURL = Settings.ImgURL;
                        }    
                        else
                        {
                            // Anonymous requests get fixed author text and the default picture
                            // URL, built by joining the storage base URL and file name from
                            // Settings.
                            data.By = "anonymous";
                            data.ByImgURL = Settings.StorageProfPicBaseURL + Settings.StorageDefaultProfPic;
                        }

                        IsBusy = true;

                        // Only when approval is required and the user is none of admin, pastor or
                        // staff does the request go to SubmitPrayerRequestAsync, with JustStaff
                        // choosing which message is sent. Otherwise it is added directly, the
                        // returned ID is stored on it, and the Prayer is sent with
                        // PrayerRequestAdded.
                        if (Settings.ApprovePrayerRequest && !Settings.IsAdmin && !Settings.IsPastor && !Settings.IsStaff)
                        {
                            await _repo.SubmitPrayerRequestAsync(data);
                            if(data.JustStaff) 
                            {
                                MessagingCenter.Send(this, "StaffPrayerRequest");
                            }   
                            else
                            {
                                MessagingCenter.Send(this, "PrayerRequestSubmitted");
                            }
                         
                        }
                        else
                        {
                            data.ID = await _repo.AddPrayerRequestAsync(data);
                            MessagingCenter.Send(this, "PrayerRequestAdded", data);
                        }
                        IsBusy = false;
                    }
                }
            });
        }
        #endregion

    }
}
