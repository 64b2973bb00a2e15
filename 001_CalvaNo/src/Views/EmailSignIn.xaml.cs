using CalvaNo.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CalvaNo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmailSignIn : ContentPage
    {
        /// <summary>
        /// Set only by the email constructor; the parameterless constructor leaves it null, so
        /// ForgotPassword_Tapped would throw on a page built that way.
        /// </summary>
        EmailLoginViewModel _vm;
        public EmailSignIn()
        {
        }

        public EmailSignIn(string email)
        {
            _vm = new EmailLoginViewModel();
            _vm.SignInParams.Email = email;

            // Must run before BindingContext is set so the XAML bindings exist to pick up the view
            // model, including the email set just above.
            InitializeComponent();

            this.BindingContext = _vm;
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }

        //The methods below manage subscribing the various pages notification events. The
        //are handled at this level because it is here that the syncing with the cloud
        //happens.
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Handlers are added on every appearance and removed in OnDisappearing, so a page
            // pushed over this one stops receiving these messages until it shows again.
            MessagingCenter.Subscribe<BaseLoginViewModel>(this, "DownloadingChurchData", (sender) =>
            {
                busyMsg.Text = "Downloading church images...";
            });
            MessagingCenter.Subscribe<BaseLoginViewModel>(this, "DownloadingNotes", (sender) =>
            {
                busyMsg.Text = "Downloading your notes from cloud...";
            });

            // Subscribed on BaseViewModel rather than BaseLoginViewModel; the sender type must
            // match the one used when the message is sent or the handler never fires.
            MessagingCenter.Subscribe<BaseViewModel>(this, "NavigateBack", (sender) =>
            {
                Navigation.PopAsync();
            });

            MessagingCenter.Subscribe<BaseLoginViewModel>(this, "SyncedWithCloud", (sender) =>
            {
                Navigation.PushAsync(new MainPage());
            });
        }

        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<BaseLoginViewModel>(this, "DownloadingChurchData");
            MessagingCenter.Unsubscribe<BaseLoginViewModel>(this, "DownloadingNotes");
            MessagingCenter.Unsubscribe<BaseViewModel>(this, "NavigateBack");
            MessagingCenter.Unsubscribe<BaseLoginViewModel>(this, "SyncedWithCloud");
            base.OnDisappearing();
        }

        //This method navigates to a new screen passing along the email address in case the user 
        //wants to request that their password be reset.
        private void ForgotPassword_Tapped(object sender, EventArgs e)
        {
            // Passes whatever is currently typed, since the Email entry binds two-way to
            // SignInParams.Email.
            Navigation.PushAsync(new ForgotPassword(_vm.SignInParams.Email));
        }
    }
}
