/*
 * Page where a user sets criteria for finding a church; its view model does the work and signals
 * the page through MessagingCenter. Handlers are registered in OnAppearing and removed in
 * OnDisappearing, so they are active only while the page is showing. They move to the church list,
 * go back, ask for location permission, or confirm the chosen church and rebuild the main page.
 */
using System;
using CalvaNo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CalvaNo.Helpers;

namespace CalvaNo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChurchSelectCriteria : ContentPage
	{
        private ChurchSelectCriteriaViewModel _vm = null;

        public ChurchSelectCriteria()
        {
            InitializeComponent();
        }

        public ChurchSelectCriteria(string caller)
        {
			InitializeComponent();

            // The caller string is kept on the view model; its Caller value later picks which
            // confirmation path runs.
            BindingContext = _vm = new ChurchSelectCriteriaViewModel(caller);

            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            MessagingCenter.Subscribe<ChurchSelectCriteriaViewModel>(this, "Churches", (sender) =>
            {
                // The menu page gets the same caller plus the churches the view model has loaded.
                Navigation.PushAsync(new ChurchSelectMenu(_vm.Caller, _vm.Churches));
            });

            // This one is keyed on BaseViewModel, so it only receives messages sent with that
            // sender type.
            MessagingCenter.Subscribe<BaseViewModel>(this, "NavigateBack", (sender) =>
            {
                Navigation.PopAsync();
            });

            MessagingCenter.Subscribe<ChurchSelectCriteriaViewModel>(this, "LocationPermissionRequired", async(sender) =>
            {
                var result = await DisplayAlert("Location Permission Required", "You must allow the application to access your location to use this feature.  Allow access?", "Yes", "No");
                // If the user answers "No", nothing further happens.
                if(result)
                {
                    await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Location);
                    // After the permission request, the location search is run again.
                    _vm.SearchByLocation.Execute(null);
                }
            });

            MessagingCenter.Subscribe<ChurchSelectCriteriaViewModel>(this, "MemberUpdatedInCloud", async(sender) =>
            {
                // The "AccountSetup" caller replaces the root page directly. Any other caller
                // first pops two pages.
                if (_vm.Caller == "AccountSetup")
                {
                    await DisplayAlert("Account Setup Completed", "You have selected " + Settings.CName + " as your church.  This can be changed in your profile at any time", "OK");
                    Application.Current.MainPage = new MainPage();
                }
                else
                {
                    await DisplayAlert("Home Church Updated", "You have selected " + Settings.CName + " as your church.", "OK");
                    await Navigation.PopAsync();
                    await Navigation.PopAsync();
                    Application.Current.MainPage = new MainPage();
                }
            });
        }

        protected override void OnDisappearing()
        {
            // Each Unsubscribe must use the same sender type as its Subscribe, or that handler
            // stays registered.
            MessagingCenter.Unsubscribe<ChurchSelectCriteriaViewModel>(this, "Churches");
            MessagingCenter.Unsubscribe<ChurchSelectCriteriaViewModel>(this, "LocationPermissionRequired");
            MessagingCenter.Unsubscribe<ChurchSelectCriteriaViewModel>(this, "MemberUpdatedInCloud");
            MessagingCenter.Unsubscribe<BaseViewModel>(this, "NavigateBack");

            base.OnDisappearing();
        }
	}
}
