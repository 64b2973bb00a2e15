/*
 * Shows the admin's announcements as a menu grouped by an int key, loaded from the admin
 * repository. InitializeVM fills the menu and sets HasData and HasDataOrOffline from its count.
 * DeleteAsync removes one announcement, passing its image name along, then reloads the whole menu.
 * The add command does no work here; it only sends a GoToAddAnnouncement message for a subscribing
 * view to act on.
 */
using CalvaNo.Helpers;
using CalvaNo.Models;
using CalvaNo.Services;
using CalvaNo.Services.Interfaces;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CalvaNo.ViewModels
{
    public class AnnouncementsAdminMenuViewModel : BaseViewModel
    {
        #region Fields, Properties, and Constructors
        #region UI-Bound Commands
        ICommand goToAddAnnouncementCommand;
        public ICommand GoToAddAnnouncement
        {
            get { return goToAddAnnouncementCommand; }
            set
            {
                if (Equals(goToAddAnnouncementCommand, value))
                    return;

                goToAddAnnouncementCommand = value;
                OnPropertyChanged("GoToAddAnnouncement");
            }
        }
        #endregion
        #region UI-Bound Collections and Objects
        ObservableRangeCollection<Grouping<int, AnnouncementsMenuItem>> _announcementsAdminMenu;
        public ObservableRangeCollection<Grouping<int, AnnouncementsMenuItem>> AnnouncementsAdminMenu
        {
            get => _announcementsAdminMenu;
            set
            {
                if (Equals(_announcementsAdminMenu, value))
                    return;

                SetProperty(ref _announcementsAdminMenu, value);
            }
        }
        #endregion
        IAnnouncementsAdminRepository _repo = new RepositoryLocator().GetService<IAnnouncementsAdminRepository>();

        public AnnouncementsAdminMenuViewModel()
        {
            #region Set commands
            GoToAddAnnouncement = new Command(() => MessagingCenter.Send(this, "GoToAddAnnouncement"));
            #endregion
        }
        #endregion

        #region Methods
        public async Task DeleteAsync(string id, string imgNm)
        {
            await _repo.DeleteAsync(id, imgNm);
            // InitializeVM is async void, so DeleteAsync returns before the reload has finished.
            InitializeVM();  
        }

        //Populates the menu to view all announcements that have ben created
        //by the admin
        public async void InitializeVM()
        {
            IsBusy = true;
            AnnouncementsAdminMenu = await _repo.GetMenuAsync();
            // An empty menu gives HasData false, and HasDataOrOffline then follows IsOffline
            // alone.
            HasData = AnnouncementsAdminMenu.Count > 0;
            HasDataOrOffline = HasData || IsOffline;
            IsBusy = false;
        }
        #endregion
    }
}
