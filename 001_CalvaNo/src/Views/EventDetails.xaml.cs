/*
 * Shows one event's details through an EventDetailsViewModel bound as the page's context, and
 * turns the attendance button into registration actions on that view model. Each time the page
 * appears, it loads the event details if they are not loaded yet and subscribes to view-model
 * messages that remove the page or confirm a registration. It drops those subscriptions when the
 * page disappears. The attendance handler picks a dialog from the current attending state and the
 * event's attendee and volunteer tracking flags.
 */
using CalvaNo.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CalvaNo.Views
{
	/// <summary> 
	/// The EventDetails Page allows a user to view the details of a particular event.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EventDetails : ContentPage
	{        
        private EventDetailsViewModel _vm;

        public EventDetails ()
		{
			InitializeComponent ();
        }

        public EventDetails(Models.EventsMenuItem mi)
        {
            // The view model is built from the menu item before InitializeComponent and becomes
            // the BindingContext afterwards, so the bindings resolve against a ready object.
            _vm = new EventDetailsViewModel(mi);

            InitializeComponent();

            this.BindingContext = _vm;

            this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }
   
        void IntegerOnly(object sender, TextChangedEventArgs e)
        {
            //restrict to digits
            int result;
            // Empty text is let through so the field can be cleared; any other text that does not
            // parse as an int, such as "12a" or "3000000000" (above int.MaxValue), puts the
            // previous text back.
            if (e.NewTextValue.Length > 0 && !int.TryParse(e.NewTextValue, out result))
            {
                ((Xamarin.Forms.Entry)sender).Text = e.OldTextValue;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Loading happens only while EventDetails is null, so coming back to the page keeps
            // the data already loaded.
            if (_vm.EventDetails == null)
            {
                _vm.InitializeVM();
            }

            // These subscriptions are made on every appearance and removed in OnDisappearing, so
            // the handlers do not pile up when the page is shown again.
            MessagingCenter.Subscribe<ViewModels.BaseViewModel>(this, "NavigateBack", (sender) =>
            {
                Navigation.RemovePage(this);
            });

            MessagingCenter.Subscribe<EventDetailsViewModel>(this, "RegisteredForEvent", async (sender) =>
            {
                await DisplayAlert("Thank you", "We have saved your registration information!", "Ok");
            });
        }

        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<ViewModels.BaseViewModel>(this, "NavigateBack");
            MessagingCenter.Unsubscribe<EventDetailsViewModel>(this, "RegisteredForEvent");

            base.OnDisappearing();
        }

        private async void AttendingMenu(object sender, EventArgs e)
        {
            if (_vm.IsAttending)
            {                
                // When attendees or volunteers are tracked, an already attending user can change
                // their count instead of only withdrawing.
                if (_vm.EventDetails.TrackAttendees || _vm.EventDetails.TrackVolunteers)
                {
                    string action = await this.DisplayActionSheet("Event Attendance", "Cancel", null, "Change Attendees Count", "No Longer Attending");

                    // The sheet returns the text of the chosen button, so these string comparisons
                    // must match the titles passed above.
                    if(action == "Cancel")
                    {
                        return;
                    }

                    if(action == "Change Attendees Count")
                    {
                        _vm.ToggleAttendingDlg.Execute(null);
                    }
                    else if (action == "No Longer Attending")
                    {
                        bool choice = await ConfirmNotAttending();

                        if (choice)
                        {
                            _vm.NoLongerAttending();

                            await DisplayAlert("Sorry that this didn't work out", "We have updated your registration!", "Ok");
                        }
                    }
                }
                else
                {
                    bool choice = await ConfirmNotAttending();
                    
                    if (choice)
                    {
                        _vm.NoLongerAttending();

                        await DisplayAlert("Sorry that this didn't work out", "We have updated your registration!", "Ok");
                    }
                }
            }
            else
            {                
                // The attendee limit is checked before the volunteer limit. For example, with
                // TrackAttendees set and 50 of 50 places taken, only the "full" alert is shown and
                // the registration dialog never opens.
                if(_vm.EventDetails.TrackAttendees && _vm.EventDetails.TotalAttendees == _vm.EventDetails.MaxAttendees)
                {
                    await DisplayAlert("Sorry", "The event is full", "Ok");
                }
                else if(_vm.EventDetails.TrackVolunteers && _vm.EventDetails.TotalVolunteers == _vm.EventDetails.VolunteersNeeded)
                {
                    await DisplayAlert("Thank you", "We already have enough volunteers", "Ok");
                }
                else if (_vm.EventDetails.TrackAttendees || _vm.EventDetails.TrackVolunteers)
                {
                    //this event requires attendance and/or volunteers
                    _vm.ToggleAttendingDlg.Execute(null);
                }
                else
                {
                    // With no tracking, attendance is recorded at once without opening the count
                    // dialog.
                    _vm.AttendingWithoutTracking();

                    await DisplayAlert("Thank you", "We look forward to seeing you!", "Ok");
                }
            }
        }

        /// <summary>
        /// Resolves to true when the user taps Confirm and false when they tap Cancel.
        /// </summary>
        async Task<bool> ConfirmNotAttending()
        {
            return await this.DisplayAlert("Attention", "Are you sure you will not be attending the event?", "Confirm", "Cancel");
        }
    }
}
