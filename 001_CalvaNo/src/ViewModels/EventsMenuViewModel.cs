/*
 * Loads the events menu from the events repository and derives two flags for the view. HasData is
 * true when the menu has at least one item. HasDataOrOffline is also true whenever IsOffline is
 * set.
 */
using System;
using Xamarin.Forms;
using CalvaNo.Models;
using CalvaNo.Services;
using CalvaNo.Services.Interfaces;
using CalvaNo.Helpers;

namespace CalvaNo.ViewModels
{
    public class EventsMenuViewModel : BaseViewModel
    {
        public EventsMenuViewModel()
        {
        }

        /// <summary>
        /// This is async void, so IsBusy marks the loading window; both flags are computed only
        /// after the menu arrives.
        /// </summary>
        public async void InitializeVM()
        {
            IsBusy = true;
            EventsMenu = await _repo.GetMenuAsync();
            HasData = EventsMenu.MenuItems.Count > 0;
            HasDataOrOffline = HasData || IsOffline;
            IsBusy = false;
        }

        #region Proprties binded to the form

        private EventsMenu _eventsMenu;
        public EventsMenu EventsMenu
        {
            get { return _eventsMenu; }
            set
            {
                if (Equals(_eventsMenu, value))
                {
                    return;
                }
                SetProperty(ref _eventsMenu, value);
            }
        }
        #endregion

        // other sub objects
        private IEventsRepository _repo = new RepositoryLocator().GetService<IEventsRepository>();
    }
}
