/*
 * Shows a page bound to a new NotificationSettingsViewModel with no navigation bar, and pops
 * itself off the navigation stack when any BaseViewModel sends a NavigateBack message while the
 * page is visible.
 */
using System;
using CalvaNo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CalvaNo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationSettings : ContentPage
    {

        public NotificationSettings()
        {
            InitializeComponent();
            this.BindingContext = new NotificationSettingsViewModel();
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The subscription lasts only while the page is shown, because OnDisappearing removes
            // it, so a hidden page does not pop itself.
            MessagingCenter.Subscribe<BaseViewModel>(this, "NavigateBack", (sender) =>
            {
                Navigation.PopAsync();
            });
        }

        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<BaseViewModel>(this, "NavigateBack");
            base.OnDisappearing();
        }
    }
}
