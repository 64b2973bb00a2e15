/*
 * Backs a team details screen for one team menu entry. The constructor copies the entry's
 * membership flag, styles the join/leave button from it and builds both commands. InitializeVM
 * must then be called to fetch the full details from the teams repository. The join/leave command
 * asks for confirmation, flips membership and restyles the button, then sends the update to the
 * repository with IsBusy raised around the call.
 */
using System;
using CalvaNo.Helpers;
using CalvaNo.Models;
using CalvaNo.Services.Interfaces;
using CalvaNo.Services;
using Xamarin.Essentials;
using System.Windows.Input;
using Xamarin.Forms;
using System.Linq;

namespace CalvaNo.ViewModels
{
    public class TeamDetailsViewModel : BaseViewModel
    {

        #region Model representation of TeamsMenuItem
        /// <summary>
        /// The entry given to the constructor, passed whole to the repository to load the details.
        /// </summary>
        private TeamsMenuItem _menuItem;
        private TeamsMenuItem _mi
        {
            get { return _menuItem; }
            set
            {
                // Equal values return early so no change notification is raised; every setter
                // below keeps the same guard.
                if (Equals(_menuItem, value))
                    return;

                _menuItem = value;
                OnPropertyChanged("_mi");
            }
        }
        #endregion

        #region Command handler
        private ICommand _JoinOrLeave;
        public ICommand JoinOrLeave
        { 
            get { return _JoinOrLeave; }
            set
            {
                if (Equals(_JoinOrLeave, value))
                    return;

                _JoinOrLeave = value;
                OnPropertyChanged("JoinOrLeave");
            }
        }

        private ICommand _OpenEmailApp;
        public ICommand OpenEmailApp
        {
            get { return _OpenEmailApp; }
            set
            {
                if (Equals(_OpenEmailApp, value))
                    return;

                _OpenEmailApp = value;
                OnPropertyChanged("OpenEmailApp");
            }
        }

        #endregion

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

        private string _JoinOrLeaveBGColor;
        public string JoinOrLeaveBGColor
        {
            get { return _JoinOrLeaveBGColor; }
            set
            {
                // An ordinal comparison means values that differ only in letter case still count
                // as a change and notify.
                if (string.Equals(_JoinOrLeaveBGColor, value, System.StringComparison.Ordinal))
                    return;
                _JoinOrLeaveBGColor = value;
                OnPropertyChanged("JoinOrLeaveBGColor");
            }
        }

        private string _JoinOrLeaveColor;

        public string JoinOrLeaveColor
        {
            get { return _JoinOrLeaveColor; }
            set
            {
                if (string.Equals(_JoinOrLeaveColor, value, System.StringComparison.Ordinal))
                    return;
                _JoinOrLeaveColor = value;
                OnPropertyChanged("JoinOrLeaveColor");
            }
        }

        private string _JoinOrLeaveText;
        public string JoinOrLeaveText
        {
            get { return _JoinOrLeaveText; }
            set
            {
                if (string.Equals(_JoinOrLeaveText, value, System.StringComparison.Ordinal))
                    return;
                _JoinOrLeaveText = value;
                OnPropertyChanged("JoinOrLeaveText");
            }
        }

        private TeamDetails _teamDetails;
        public TeamDetails TeamDetails
        {
            get { return _teamDetails; }
            set
            {
                if (Equals(_teamDetails, value))
                    return;
                SetProperty(ref _teamDetails, value, nameof(TeamDetails));
            }
        }
        #endregion

        //Business processing classes.
        ITeamsRepository _repo = new RepositoryLocator().GetService<ITeamsRepository>();

        //Constructor.
        public TeamDetailsViewModel(TeamsMenuItem mi)
        {
            // IsMember is seeded before the button is styled, so the first binding already shows
            // the right label and colors.
            _mi = mi;
            IsMember = mi.IsMember;
            BindJoinOrLeaveButton();

            // The lambda captures the constructor's mi, so the name and ID it uses come from that
            // original entry.
            JoinOrLeave = new Command(async () => {
                // With IsMember true and a team named Design, this reads "Are you sure you want to
                // leave the Design team?".
                var s = $"Are you sure you want to {(IsMember ? "leave":"join")} the {mi.Name} team?";
                var answer = await Application.Current.MainPage.DisplayAlert("Attention", s, "Yes", "No");
                if (answer)
                {
                    // Membership and styling change before the repository call is awaited, so the
                    // screen shows the new state while busy. Only the ID is sent, with no new
                    // status value.
                    IsMember = !IsMember;
                    BindJoinOrLeaveButton();
                    IsBusy = true;
                    await _repo.UpdateTeamMemberStatusAsync(mi.ID);
                    IsBusy = false;                   
                }
            });
            // The command's single string parameter is wrapped in a one-element array for
            // AppUtilities.OpenEmailApp.
            OpenEmailApp = new Command<string>(async s => await AppUtilities.OpenEmailApp(new string[] { s }));
        }

        //Load the team details from the repo object.
        public async void InitializeVM()
        {
            // Because the method is async void, callers cannot await it; TeamDetails is assigned
            // when the fetch completes and bindings update through its change notification.
            IsBusy = true;
            TeamDetails = await _repo.GetTeamDetailsAsync(_mi);
            IsBusy = false;
        }

        #region Branding methods
        /// <summary>
        /// Members get a transparent button with orange "Leave Team" text, non-members an orange
        /// button with white "Join Team" text. It runs in the constructor and after each confirmed
        /// toggle, so the button follows IsMember.
        /// </summary>
        protected void BindJoinOrLeaveButton()
        {
            if (IsMember)
            {
                JoinOrLeaveBGColor = "Transparent";
                JoinOrLeaveColor = "Orange";
                JoinOrLeaveText = "Leave Team";
            }
            else
            {
                JoinOrLeaveBGColor = "Orange";
                JoinOrLeaveColor = "White";
                JoinOrLeaveText = "Join Team";
            }
        }

        #endregion

    }
}
