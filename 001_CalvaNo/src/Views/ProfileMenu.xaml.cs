/*
 * Shows the profile menu page, binding it to a ProfileMenuViewModel it creates itself and hiding
 * the navigation bar. On appearing, it initializes the view model only if its menu is not yet
 * loaded. While the page is visible, it listens for "ProfileURLUpdated" messages to refresh the
 * circular image. Tapping the image lets the user upload or clear the profile image through the
 * view model. Picking a menu row either pushes a page chosen by the row's numeric value or runs
 * the support command.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using CalvaNo.Models;
using CalvaNo.ViewModels;

namespace CalvaNo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileMenu : ContentPage
    {
        #region Fields
        private ProfileMenuViewModel _vm;
        #endregion Fields
        #region Constructor
        public ProfileMenu()
        {
            _vm = new ProfileMenuViewModel();

            //Initialize Page
            InitializeComponent();
            this.BindingContext = _vm;
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }
        #endregion Constructor

        #region Overrides
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Initialization runs once per page instance, so returning to the page keeps the
            // already loaded menu instead of reloading it.
            if (_vm.ProfileMenu == null)
            {
                _vm.InitializeVM();
            }
            //user profile url updated message
            MessagingCenter.Subscribe<ProfileMenuViewModel>(this, "ProfileURLUpdated", (sender) =>
            {
                // Reads the new URL from the page's own view model, not from the message sender.
                ImgCircle.Source = _vm.ProfileMenu.ProfileURL;
            });
        }
        protected override void OnDisappearing()
        {
            // Removes the subscription made in OnAppearing, so the image is not updated while the
            // page is hidden.
            MessagingCenter.Unsubscribe<ProfileMenuViewModel>(this, "ProfileURLUpdated");

            base.OnDisappearing();
        }
        #endregion Overrides
        #region Event Handlers
        private async void ImageMenu(object sender, EventArgs e)
        {
            // The returned button text picks the branch; any other result, such as a dismissed
            // sheet, does nothing.
            var selection = await DisplayActionSheet("Modify Profile Image", "Cancel", null, "Upload", "Clear");
            //handle selection
            if (selection == "Cancel")
            {
                return;
            }
            else if (selection == "Upload")
            {
                await _vm.UploadImage();
            }
            else if (selection == "Clear")
            {
                // Clearing needs confirmation, and "No" leaves the image unchanged.
                var result = await DisplayAlert("Attention...", "Clear Profile Image?", "Yes", "No");
                if (result == true)
                {
                    await _vm.ClearImage();
                }
            }
        }
        /// <summary>
        /// Event handler for Menu option selection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var item = args.SelectedItem as MenuOption;
            // Setting SelectedItem to null at the end raises this handler again with no item, and
            // this check ends that second call.
            if (item == null)
            {
                return;
            }
            // Values pick the target, so 3 opens Profile and 5 opens the support link through a
            // command instead of navigating.
            switch (item.Value)
            {
                case 1:
                    await Navigation.PushAsync(new MyAccount());
                    break;
                case 2:
                    await Navigation.PushAsync(new ChurchSelectCriteria("Profile"));
                    break;
                case 3:
                    await Navigation.PushAsync(new Profile());
                    break;
                case 4:
                    await Navigation.PushAsync(new NotificationSettings());
                    break;
                case 5:
                    _vm.GoToSupportURL.Execute(null);
                    break;
                case 6:
                    await Navigation.PushAsync(new About());
                    break;
                default:
                    // Unknown values navigate nowhere but still fall through to clearing the
                    // selection.
                    break;
            }
            //Deselect the item from the list
            ProfileMenuListView.SelectedItem = null;
        }
        #endregion Event Handlers
    }
}
