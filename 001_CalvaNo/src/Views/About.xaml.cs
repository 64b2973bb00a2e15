/*
 * Shows a page bound to a new AboutViewModel, hides the navigation bar and uses the iOS safe area.
 * While visible, any BaseViewModel sending "NavigateBack" pops the page off the navigation stack.
 */
using CalvaNo.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CalvaNo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class About : ContentPage
    {
        AboutViewModel _vm;

        public About()
        {
            _vm = new AboutViewModel();
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            BindingContext = _vm;
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The subscription is added on every appearance and removed on disappearance, so at
            // most one handler is registered at a time.
            MessagingCenter.Subscribe<BaseViewModel>(this, "NavigateBack", (sender) =>
            {
                this.Navigation.PopAsync();

            });
        }

        protected override void OnDisappearing()
        {
            // Without this, a hidden page would still pop on later "NavigateBack" messages.
            MessagingCenter.Unsubscribe<BaseViewModel>(this, "NavigateBack");
            base.OnDisappearing();
        }
    }

}
