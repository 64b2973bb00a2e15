/*
 * Loads the teams menu from the teams repository and sets flags telling the view whether there are
 * items to show or it is offline.
 */
using System;
using CalvaNo.Helpers;
using CalvaNo.Models;
using CalvaNo.Services.Interfaces;
using CalvaNo.Services;

namespace CalvaNo.ViewModels
{
    public class TeamsMenuViewModel : BaseViewModel
    {
        #region Members for binding properties
        private bool _IsMember;
        public bool IsMember
        {
            get { return _IsMember; }
            set
            {
                if (_IsMember == value)
                    return;
                _IsMember = value;
                OnPropertyChanged("IsMember");
            }
        }

        private TeamsMenu _teamsMenu;
        public TeamsMenu TeamsMenu
        {
            get { return _teamsMenu; }
            set
            {
                if (Equals(_teamsMenu, value))
                    return;
                SetProperty(ref _teamsMenu, value, nameof(TeamsMenu));
            }
        }
        #endregion

        //Business processing classes.
        ITeamsRepository _repo = new RepositoryLocator().GetService<ITeamsRepository>();

        //Constructor.
        public TeamsMenuViewModel()
        {
        }

        public async void InitializeVM()
        {
            //Load the TeamsMenu.
            IsBusy = true;
            // Async void, so callers cannot await it; TeamsMenu and the flags update later through
            // change notifications.
            TeamsMenu = await _repo.GetMenuAsync();
            HasData = TeamsMenu.MenuItems.Count > 0;
            // Zero menu items while offline gives HasData false but HasDataOrOffline true.
            HasDataOrOffline = HasData || IsOffline;       
            IsBusy = false;
        }
    }
}
