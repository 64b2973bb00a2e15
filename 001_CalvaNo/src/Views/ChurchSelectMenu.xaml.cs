using System;
using System.Collections.Generic;

using CalvaNo.Models;
using CalvaNo.ViewModels;
using CalvaNo.Helpers;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalvaNo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChurchSelectMenu : ContentPage
    {
        private ChurchSelectMenuViewModel _vm;
        public ChurchSelectMenu()
        {
            InitializeComponent();
        }

        public ChurchSelectMenu(string caller, List<ChurchListItem> churches)
        {
            _vm = new ChurchSelectMenuViewModel(caller, churches);
            InitializeComponent();

            BindingContext = _vm;

            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }

        // setup message receptionists and any other functionality needed when the page first appears
        protected override void OnAppearing()
        {
            // base method must be called first
            base.OnAppearing();

            // Subscribed here and removed in OnDisappearing so handlers don't pile up each time
            // the page reappears. Any BaseViewModel sending "NavigateBack" while this page is
            // showing pops it.
            MessagingCenter.Subscribe<BaseViewModel>(this, "NavigateBack", (sender) => {
                this.Navigation.PopAsync();
            });

            MessagingCenter.Subscribe<ChurchSelectMenuViewModel>(this, "MemberUpdatedInCloud", async (sender) => {
                // Only the exact "AccountSetup" caller finishes setup; any other value takes the
                // profile path and pops three pages.
                if (_vm.Caller == "AccountSetup") {
                    // Settings.CName is read when the message arrives, so the sender must have
                    // saved the new church before sending.
                    await DisplayAlert("Account Setup Completed", "You have selected " + Settings.CName + " as your church.  This can be changed in your profile at any time", "OK");
                    Application.Current.MainPage = new MainPage();
                }
                else {
                    await DisplayAlert("Home Church Updated", "You have selected " + Settings.CName + " as your church.", "OK");

                    // pop add/edit page off the stack
                    await Navigation.PopAsync();

                    // pop PreachOptionsMenu page off the stack
                    await Navigation.PopAsync();

                    // pop ProfileMenu page off the stack
                    await Navigation.PopAsync();

                    // reload main page to get new church preset notes incase user can preset notes
                    Application.Current.MainPage = new MainPage();
                }
            });
        }

        // OnDisappearing is called when the page is dismissed
        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<ChurchSelectMenuViewModel>(this, "MemberUpdatedInCloud");
            MessagingCenter.Unsubscribe<BaseViewModel>(this, "NavigateBack");
            base.OnDisappearing();
        }

        /// <summary>
        /// async void because it is an event handler.
        /// </summary>
        public async void OnItemSelected(Object sender, SelectedItemChangedEventArgs e)
        {
            var c = e.SelectedItem as ChurchListItem;

            // ItemSelected also fires with null when the selection is cleared, which is ignored.
            if (c == null) {
                return;
            }

            await _vm.SelectChurch(c);
        }
    }
}
