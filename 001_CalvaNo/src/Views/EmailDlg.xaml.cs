/*
 * Shows the email entry page bound to one EmailLoginViewModel; while visible it reacts to view
 * model messages, popping itself on a back request and, after the email check, pushing the sign-in
 * or account-creation page with the entered email.
 */
namespace CalvaNo.Views {
    using CalvaNo.ViewModels;
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.PlatformConfiguration;
    using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
    using Xamarin.Forms.Xaml;


    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmailDlg : ContentPage
    {
        /// <summary>
        /// Kept in a field so the EmailExists handler can read the email the user entered.
        /// </summary>
        private EmailLoginViewModel _vm;

        public EmailDlg()
        {
            
            this._vm = new EmailLoginViewModel();

            this.InitializeComponent();

            this.BindingContext = this._vm;

            // if this is an iPhone X set value to on so that content area aligns with safe area
            // to do this in XAML need to add another reference and more complicated
            // details at https://github.com/xamarin/Xamarin.Forms/blob/master/Xamarin.Forms.Xaml/iOSSpecificExtension.cs
            this.On<iOS>().SetUseSafeArea(true);

            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Subscriptions are made here and removed in OnDisappearing, so a page hidden under a
            // pushed page ignores these messages and repeated appearances add no duplicate
            // handlers.
            MessagingCenter.Subscribe<BaseViewModel>(this, "NavigateBack", (sender) =>
            {
                this.Navigation.PopAsync();
            });

            MessagingCenter.Subscribe<EmailLoginViewModel, Boolean>(this, "EmailExists", (sender, emailExists) =>
            {
                if (emailExists)
                {
                    this.Navigation.PushAsync(new EmailSignIn(this._vm.SignInParams.Email));
                }
                else
                {
                    this.Navigation.PushAsync(new EmailCreateAccount(this._vm.SignInParams.Email));
                }
            });
        }

        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<BaseViewModel>(this, "NavigateBack");
            // Unsubscribe needs the same type arguments as Subscribe to remove the handler.
            MessagingCenter.Unsubscribe<EmailLoginViewModel, Boolean>(this, "EmailExists");
            base.OnDisappearing();
        }
    }
}
