/*
 * Builds an account-creation page around an email address: it seeds a new login view model with
 * the email, binds to it and hides the navigation bar. While visible, it reacts to view-model
 * messages by pushing church selection or popping back.
 */
using System;
using CalvaNo.Helpers;
using CalvaNo.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CalvaNo.Views
{   
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmailCreateAccount : ContentPage
    {
        EmailLoginViewModel _vm;

        /// <summary>
        /// Leaves _vm null and skips InitializeComponent, so the page has no content or binding.
        /// </summary>
        public EmailCreateAccount()
        {
        }
        
        public EmailCreateAccount(string email)
        {
            _vm = new ViewModels.EmailLoginViewModel();
            _vm.Member.Email = email;
            InitializeComponent();

            BindingContext = _vm;
                        
            On<iOS>().SetUseSafeArea(true);
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Subscribed on each appearance and removed in OnDisappearing, so returning to the
            // page never registers duplicate handlers.
            MessagingCenter.Subscribe<BaseLoginViewModel>(this, "GoToChurchSelectCriteria", (sender) =>
            {
                Navigation.PushAsync(new ChurchSelectCriteria("AccountSetup"));
            });

            MessagingCenter.Subscribe<BaseViewModel>(this, "NavigateBack", (sender) =>
            {
                Navigation.PopAsync();
            });
        }

        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<BaseLoginViewModel>(this, "GoToChurchSelectCriteria");
            MessagingCenter.Unsubscribe<BaseViewModel>(this, "NavigateBack");

            base.OnDisappearing();
        }
    }
}
