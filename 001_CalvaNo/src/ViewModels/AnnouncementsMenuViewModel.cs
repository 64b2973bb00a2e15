/*
 * Loads the announcement menu from the repository when a menu page calls InitializeVM. HasData is
 * set from whether any items came back, and HasDataOrOffline is also true while offline.
 */
using System;

using CalvaNo.Helpers;
using CalvaNo.Models;
using CalvaNo.Services;
using CalvaNo.Services.Interfaces;

namespace CalvaNo.ViewModels
{
    public class AnnouncementsMenuViewModel : BaseViewModel
    {
        #region Fields, Properties, and Constructors
        #region UI-Bound Collections and Menus
        ObservableRangeCollection<AnnouncementsMenuItem> _announcementsMenu;
        public ObservableRangeCollection<AnnouncementsMenuItem> AnnouncementsMenu
        {
            get => _announcementsMenu;
            set
            {
                if (Equals(_announcementsMenu, value))
                    return;

                SetProperty(ref _announcementsMenu, value);
            }
        }
        #endregion

        IAnnouncementsRepository _repo = new RepositoryLocator().GetService<IAnnouncementsRepository>();

        public AnnouncementsMenuViewModel() { }
        #endregion

        #region View Methods
        //Gets the data needed to populate the menu for this view
        //This is called by the menu pages
        public async void InitializeVM()
        {
            // The method is async void, so callers cannot await it. IsBusy is the only sign that
            // the load is still running.
            IsBusy = true;
            AnnouncementsMenu = await _repo.GetMenuAsync();  //Get content for menu dynamic
            HasData = AnnouncementsMenu.Count > 0;
            HasDataOrOffline = HasData || IsOffline;
            IsBusy = false;
        }
        #endregion
    }
}
