/*
 * Shows a sermon list backed by a SermonsMenuViewModel; on appearing it loads the menu once and
 * listens for messages that toggle a no-data notice or pop the page, then stops listening on
 * disappearing. Tapping a sermon opens its Notes page.
 */
using CalvaNo.Helpers;
using CalvaNo.Models;
using CalvaNo.UserControls;
using CalvaNo.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CalvaNo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewSermonsMenu : ContentPage
    {
        private readonly SermonsMenuViewModel _vm;

        public NewSermonsMenu()
        {
            InitializeComponent();

            BindingContext = _vm = new SermonsMenuViewModel(true);

            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {

            base.OnAppearing();

            // Loads only when no menu exists yet, so coming back to the page does not reload it.
            if (_vm.SermonsMenu == null)
            {
                _vm.InitializeVM();
            }

            // Subscribed here and removed in OnDisappearing, so the handlers run only while the
            // page is shown.
            MessagingCenter.Subscribe<SermonsMenuViewModel>(this, "CheckData", (sender) =>
            {
                // The notice shows when the menu is null or has zero items.
                NoDataMsg.IsVisible = _vm.SermonsMenu == null || _vm.SermonsMenu.MenuItems.Count == 0;
            });

            // Any BaseViewModel sender can trigger this pop.
            MessagingCenter.Subscribe<BaseViewModel>(this, "NavigateBack", async (sender) =>
            {
                await Navigation.PopAsync();
            });
        }

        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<SermonsMenuViewModel>(this, "CheckData");
            MessagingCenter.Unsubscribe<BaseViewModel>(this, "NavigateBack");
            base.OnDisappearing();
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var item = args.SelectedItem as SQLiteSermon;

            // Clearing the selection below fires this event again with null, and this return ends
            // that call.
            if (item == null)
            {
                return;
            }

            // iOS pushes onto the navigation stack; other platforms open Notes modally.
            if (Device.RuntimePlatform == Device.iOS)
            {
                await Navigation.PushAsync(new Notes(item.ID, true));
            }
            else
            {
                await Navigation.PushModalAsync(new Notes(item.ID, true));
            }

            // Clearing the selection lets the same sermon be tapped again.
            SermonsMenuListView.SelectedItem = null;
        }
    }
}
