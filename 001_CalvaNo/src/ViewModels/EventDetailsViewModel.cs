/*
 * Backs an event details screen. It starts from a menu item's attendance flag and loads the full
 * event details through the events repository. It also exposes commands that open and cancel an
 * attendance dialog, save counts and open the mail app. Opening the dialog snapshots the attendee
 * and volunteer counts so that cancel can put them back. Saving derives IsAttending from whether
 * either count is non-empty, restyles the attend button and stores the participant ID the
 * repository returns. InitializeVM must have completed before the dialog or save paths run,
 * because they dereference EventDetails.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using CalvaNo.Models;
using CalvaNo.Services;
using CalvaNo.Services.Interfaces;
using CalvaNo.Helpers;

namespace CalvaNo.ViewModels
{
    public class EventDetailsViewModel : BaseViewModel
    {
        /// <summary>
        /// Takes the initial attendance state from the menu item, so the button is styled correctly
        /// before the details load; the dialog starts hidden.
        /// </summary>
        public EventDetailsViewModel(EventsMenuItem mi)
        {
            _mi = mi;
            IsAttending = mi.IsAttending;
            ShowAttendingDlg = false;
            BindAttendingButton();

            //
            // establish commands available for this vm
            //
            CancelAttendingDlg = new Command(() =>
            {
                // Restores the snapshot that ToggleAttendingDlg took when the dialog opened, which
                // discards any edits made in it.
                EventDetails.AttendeesCnt = OrigAttendeesCnt;
                EventDetails.VolunteersCnt = OrigVolunteersCnt;
                // The counts are plain properties: the entries follow only when EventDetails is raised.
                OnPropertyChanged(nameof(EventDetails));
                // Flips visibility; when pressed from the open dialog, this hides it.
                ShowAttendingDlg = !ShowAttendingDlg;
            });

            // Wraps the single address passed as the command parameter in an array for
            // AppUtilities.OpenEmailApp.
            OpenEmailApp = new Command<string>(async (string s) =>
            {
                await AppUtilities.OpenEmailApp(new string[] { s });
            });

            SaveAttending = new Command(async () =>
            {
                // A count is treated as given when its string is non-empty, so both counts must be
                // non-null here. For example, AttendeesCnt "2" with VolunteersCnt "" gives aLength
                // true, vLength false and IsAttending true, and the update sends "2" and "0".
                var aLength = EventDetails.AttendeesCnt.Length > 0;
                var vLength = EventDetails.VolunteersCnt.Length > 0;

                // IsAttending is set and the button restyled before the await, so the UI changes
                // at once, whatever the server call later does.
                IsAttending = aLength || vLength;
                BindAttendingButton();

                // The repository returns the participant ID, and it is written back so the next
                // save passes it as the first tuple item.
                EventDetails.ScheduledEventParticipantID = await _repo.UpdateAttendanceAsync((
                    EventDetails.ScheduledEventParticipantID,
                    EventDetails.ID,
                    Settings.MG,
                    aLength ? EventDetails.AttendeesCnt : "0",
                    vLength ? EventDetails.VolunteersCnt : "0"));

                // fire a message if we are now attending something
                if (aLength || vLength)
                {
                    // Clearing both counts skips this branch, so no message is sent when
                    // attendance is withdrawn.
                    MessagingCenter.Send(this, "RegisteredForEvent");
                }

                // hide the attending dialog if it's visible
                if (ShowAttendingDlg)
                    ShowAttendingDlg = false;

            });

            ToggleAttendingDlg = new Command(() =>
            {
                // if the dialog is NOT currently showing, save the current values
                if (!ShowAttendingDlg)
                {
                    // The snapshot is taken only on opening, so each reopen after a cancel or save
                    // captures the counts current at that moment.
                    OrigAttendeesCnt = EventDetails.AttendeesCnt;
                    OrigVolunteersCnt = EventDetails.VolunteersCnt;
                }
                ShowAttendingDlg = !ShowAttendingDlg;
            });
        }

        /// <summary>
        /// Registers one attendee and no volunteers, then saves through the shared command; the
        /// property raise lets the dialog entries show the new counts.
        /// </summary>
        public void AttendingWithoutTracking()
        {
            EventDetails.AttendeesCnt = "1";
            EventDetails.VolunteersCnt = "";
            OnPropertyChanged(nameof(EventDetails));
            // Execute returns once the async body reaches its first await, so the repository
            // update may still be running when this method returns.
            SaveAttending.Execute(null);
        }

        /// <summary>
        /// This is async void, so callers cannot await it; EventDetails stays unset until the
        /// repository call completes, and IsBusy covers that window.
        /// </summary>
        public async void InitializeVM()
        {
            IsBusy = true;
            EventDetails = await _repo.GetEventDetailsAsync(_mi);
            IsBusy = false;
        }

        /// <summary>
        /// With both counts cleared, SaveAttending sends "0" and "0", sets IsAttending false and
        /// restyles the button as Attend.
        /// </summary>
        public void NoLongerAttending()
        {
            EventDetails.AttendeesCnt = "";
            EventDetails.VolunteersCnt = "";
            OnPropertyChanged(nameof(EventDetails));
            SaveAttending.Execute(null);
        }


        /// <summary>
        /// Maps IsAttending to the button's colour names and caption: orange "Attending" text on a
        /// transparent background when attending, and white "Attend" on orange otherwise.
        /// </summary>
        protected void BindAttendingButton()
        {
            if(IsAttending)
            {
                AttendingBGColor = "Transparent";
                AttendingColor = "Orange";
                AttendingText = "Attending";
            }
            else
            {
                AttendingBGColor = "Orange";
                AttendingColor = "White";
                AttendingText = "Attend";
            }
        }

        #region Proprties binded to the form
        private EventsMenuItem _menuItem;
        /// <summary>
        /// Holds the menu item given to the constructor; InitializeVM passes it to
        /// GetEventDetailsAsync.
        /// </summary>
        private EventsMenuItem _mi
        {
            get { return _menuItem; }
            set
            {
                if (Equals(_menuItem, value))
                {
                    return;
                }
                _menuItem = value;
                OnPropertyChanged();
            }
        }

        // commands for this vm
        private ICommand _cancelAttendingDlg;
        public ICommand CancelAttendingDlg
        {
            get { return _cancelAttendingDlg; }
            set
            {
                if (Equals(_cancelAttendingDlg, value))
                {
                    return;
                }
                _cancelAttendingDlg = value;
                OnPropertyChanged();
            }
        }

        private ICommand _openEmailApp;
        public ICommand OpenEmailApp
        {
            get { return _openEmailApp; }
            set
            {
                if (Equals(_openEmailApp, value))
                {
                    return;
                }
                _openEmailApp = value;
                OnPropertyChanged();
            }
        }

        private ICommand _saveAttending;
        public ICommand SaveAttending
        {
            get { return _saveAttending; }
            set
            {
                if (Equals(_saveAttending, value))
                {
                    return;
                }
                _saveAttending = value;
                OnPropertyChanged();
            }
        }

        private ICommand _toggleAttendingDlg;
        public ICommand ToggleAttendingDlg
        {
            get { return _toggleAttendingDlg; }
            set
            {
                if (Equals(_toggleAttendingDlg, value))
                {
                    return;
                }
                _toggleAttendingDlg = value;
                OnPropertyChanged();
            }
        }

        // variable used by cancel button
        private string _origAttendeesCnt;

        private string _attendingBGColor;
        public string AttendingBGColor
        {
            get { return _attendingBGColor; }
            set
            {
                if (string.Equals(_attendingBGColor, value, StringComparison.Ordinal))
                {
                    return;
                }
                _attendingBGColor = value;
                OnPropertyChanged();
            }
        }

        private string _attendingColor;
        public string AttendingColor
        {
            get { return _attendingColor; }
            set
            {
                if (string.Equals(_attendingColor, value, StringComparison.Ordinal))
                {
                    return;
                }
                _attendingColor = value;
                OnPropertyChanged();
            }
        }

        private string _attendingText;
        public string AttendingText
        {
            get { return _attendingText; }
            set
            {
                if (string.Equals(_attendingText, value, StringComparison.Ordinal))
                {
                    return;
                }
                _attendingText = value;
                OnPropertyChanged();
            }
        }

        private EventDetails _eventDetails;
        /// <summary>
        /// Edits to the counts go through the existing instance and never pass this setter, which
        /// is why the commands raise OnPropertyChanged(nameof(EventDetails)) themselves.
        /// </summary>
        public EventDetails EventDetails
        {
            get { return _eventDetails; }
            set
            {
                if (Equals(_eventDetails, value))
                {
                    return;
                }
                SetProperty(ref _eventDetails, value);
            }
        }

        private bool _isAttending;
        public bool IsAttending
        {
            get { return _isAttending; }
            set
            {
                if (_isAttending == value)
                {
                    return;
                }
                _isAttending = value;
                OnPropertyChanged();
            }
        }

        public string OrigAttendeesCnt
        {
            get { return _origAttendeesCnt; }
            set
            {
                if (string.Equals(_origAttendeesCnt, value, StringComparison.Ordinal))
                {
                    return;
                }
                _origAttendeesCnt = value;
                OnPropertyChanged();
            }
        }

        private string _origVolunteersCnt;
        /// <summary>
        /// Paired with OrigAttendeesCnt: ToggleAttendingDlg captures both together and
        /// CancelAttendingDlg restores both together.
        /// </summary>
        public string OrigVolunteersCnt
        {
            get { return _origVolunteersCnt; }
            set
            {
                if (string.Equals(_origVolunteersCnt, value, StringComparison.Ordinal))
                {
                    return;
                }
                _origVolunteersCnt = value;
                OnPropertyChanged();
            }
        }

        private bool _showAttendingDlg;
        /// <summary>
        /// Bound to the dialog's visibility; SaveAttending hides it only after the repository call
        /// returns, so the dialog stays open while the save runs.
        /// </summary>
        public bool ShowAttendingDlg
        {
            get { return _showAttendingDlg; }
            set
            {
                if (_showAttendingDlg == value)
                {
                    return;
                }
                _showAttendingDlg = value;
                OnPropertyChanged();
            }
        }

        #endregion

        // other sub objects
        private IEventsRepository _repo = new RepositoryLocator().GetService<IEventsRepository>();
    }
}
