/*
 * Shows a password-reset page bound to a view model prefilled with the given email. While visible
 * it listens for two messages: one pops the page, the other reports that a reset email was sent
 * and removes the page.
 */
using CalvaNo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CalvaNo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPassword : ContentPage
    {
        private ForgotPasswordViewModel _vm;

		/// <summary>
		/// Creates no view model and loads no XAML, so _vm stays null.
		/// </summary>
		public ForgotPassword()
        {
        }

        public ForgotPassword(string email)
        {
            _vm = new ForgotPasswordViewModel();
            _vm.Member.Email = email;
            this.InitializeComponent();
            BindingContext = _vm;

            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A "NavigateBack" message from any BaseViewModel sender pops the current page.
            MessagingCenter.Subscribe<BaseViewModel>(this, "NavigateBack", (sender) =>
            {
                Navigation.PopAsync();
            });

            MessagingCenter.Subscribe<ForgotPasswordViewModel>(this, "EmailSent", (sender) =>
            {
                // The alert is not awaited, so the page is removed without waiting for the user's
                // tap.
                DisplayAlert("Attention", "An email with a reset password link has been sent to you. Please reset your passord and sign in again.", "Ok");
                Navigation.RemovePage(this);
            });
        }

        protected override void OnDisappearing()
        {
            // Dropping both subscriptions made in OnAppearing means the handlers run only while
            // the page is shown.
            MessagingCenter.Unsubscribe<BaseViewModel>(this, "NavigateBack");
            MessagingCenter.Unsubscribe<ForgotPasswordViewModel>(this, "EmailSent");

            base.OnDisappearing();
        }
    }
}
