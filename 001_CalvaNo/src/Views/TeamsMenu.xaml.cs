/*
 * A Xamarin.Forms page lists teams bound to its view model and opens a detail page for the tapped
 * team. While the page is visible, a "NavigateBack" message from any BaseViewModel removes the
 * page from the navigation stack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using CalvaNo.ViewModels;
using CalvaNo.Helpers;
using CalvaNo.Models;
using Plugin.Settings;

namespace CalvaNo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeamsMenu : ContentPage
    {
        TeamsMenuViewModel _vm;

        public TeamsMenu()
        {
            InitializeComponent();
            BindingContext = _vm = new TeamsMenuViewModel();

            // initialize page settings
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false); 
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // This runs on every appearance, including after returning from TeamDetails, not only
            // once.
            _vm.InitializeVM();

            // initialize receiver for when comm from other vm's is received
            MessagingCenter.Subscribe<BaseViewModel>(this, "NavigateBack", (sender) =>
            {
                Navigation.RemovePage(this);
            });
        }

        protected override void OnDisappearing()
        {
            // This pairs with the subscribe in OnAppearing, so the page reacts to NavigateBack
            // only while shown.
            MessagingCenter.Unsubscribe<BaseViewModel>(this, "NavigateBack");

            base.OnDisappearing();
        }

        public async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var item = args.SelectedItem as TeamsMenuItem;
            // The item is null when the selection is cleared, including by this method's own reset
            // after the push, which raises the event again.
            if (item == null)
                return;

            await Navigation.PushAsync(new TeamDetails(item));

            // Manually deselect item.
            TeamsMenuListView.SelectedItem = null;
        }
    }
}
