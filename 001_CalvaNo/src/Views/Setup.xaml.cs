/*
 * Builds the account-setup page, which offers Apple, Facebook, Google and email sign-in and is
 * bound to a SetupViewModel. The constructor places a centered label in each sign-in layout, or
 * hides the Apple button when the Apple OAuth service reports none. While the page is shown, it
 * listens on MessagingCenter. Progress messages update busyMsg, navigation messages push the
 * email, phone or church-selection pages, and the sync-complete message replaces the app's main
 * page. Handlers are added in OnAppearing and removed in OnDisappearing.
 */
using CalvaNo.Helpers;
using CalvaNo.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using CalvaNo.Services.Interfaces;

namespace CalvaNo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Setup : ContentPage
	{
		SetupViewModel _vm;
		public Setup()
		{
			// IndexOf returns -1 when "staging" is absent, so the alert appears only for a base
			// URL containing that text.
			if (Settings.BaseURL.IndexOf("staging") > -1)
				DisplayAlert("Atention", "BaseURL is pointed to " + Settings.BaseURL, "OK");
			// The view model is built before InitializeComponent and assigned as BindingContext
			// right after, so the XAML bindings resolve against it.
			_vm = new SetupViewModel();
			InitializeComponent();
			BindingContext = _vm;

			Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
			NavigationPage.SetHasNavigationBar(this, false);
			// Phones get the Medium named size and every other idiom gets Large; the same size is
			// used for all four button labels.
			NamedSize ns = Xamarin.Forms.Device.Idiom == TargetIdiom.Phone ? NamedSize.Medium : NamedSize.Large;
			var appleOAuth = DependencyService.Get<IOAuthApple>();
			// When HasOAuth returns false, the Apple button is hidden and receives no label.
			if (!appleOAuth.HasOAuth())
				aOAuthSignIn.IsVisible = false;
			else
				AppUtilities.CenterViewInRelativeLayout(aRelativeLayout, new LabelLatoBlack() { FontSize = Xamarin.Forms.Device.GetNamedSize(ns, typeof(LabelLatoBlack)), TextColor = Color.White, Text = "Continue with Apple" });
			AppUtilities.CenterViewInRelativeLayout(fRelativeLayout, new LabelLatoBlack() { FontSize = Xamarin.Forms.Device.GetNamedSize(ns, typeof(LabelLatoBlack)), TextColor = Color.White, Text = "Continue with Facebook" });
			AppUtilities.CenterViewInRelativeLayout(gRelativeLayout, new LabelLatoBlack() { FontSize = Xamarin.Forms.Device.GetNamedSize(ns, typeof(LabelLatoBlack)), TextColor = Color.Black, Text = "Continue with Google" });
			AppUtilities.CenterViewInRelativeLayout(eRelativeLayout, new LabelLatoBlack() { FontSize = Xamarin.Forms.Device.GetNamedSize(ns, typeof(LabelLatoBlack)), TextColor = Color.White, Text = "Continue with Email" });
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			MessagingCenter.Subscribe<BaseLoginViewModel>(this, "DownloadingChurchData", (sender) => busyMsg.Text = "Downloading church images...");
			MessagingCenter.Subscribe<BaseLoginViewModel>(this, "DownloadingNotes", (sender) => busyMsg.Text = "Downloading your notes from cloud...");
			MessagingCenter.Subscribe<BaseLoginViewModel>(this, "GettingAccountData", (sender) => busyMsg.Text = "Getting account data...");
			MessagingCenter.Subscribe<BaseLoginViewModel>(this, "GoToChurchSelectCriteria", (sender) => Navigation.PushAsync(new ChurchSelectCriteria("AccountSetup")));
			MessagingCenter.Subscribe<SetupViewModel>(this, "GoToEmailLogin", (sender) => Navigation.PushAsync(new EmailDlg()));
			MessagingCenter.Subscribe<SetupViewModel>(this, "GoToPhoneDlg", (sender) => Navigation.PushAsync(new PhoneDlg()));
			// The phone number is stored on the member before CreateAccountWithApple runs, so the
			// account is created with that number; church selection is pushed afterwards.
			MessagingCenter.Subscribe<PhoneDlgViewModel, string>(this, "PhoneNumber", (sender, data) => {
				_vm.Member.Phone = data;
				_vm.CreateAccountWithApple.Execute(_vm.Member);
				Navigation.PushAsync(new ChurchSelectCriteria("AccountSetup"));
			});
			// The setup page is popped first, and then MainPage is swapped for a new MainPage.
			MessagingCenter.Subscribe<BaseLoginViewModel>(this, "SyncedWithCloud", (sender) => { Navigation.PopAsync(); Application.Current.MainPage = new MainPage(); });
			MessagingCenter.Subscribe<BaseLoginViewModel>(this, "UpdatingProfileImg", (sender) => busyMsg.Text = "Updating Profile Image...");
		}

		protected override void OnDisappearing()
		{
			// Each Unsubscribe must repeat the sender type, argument type and message name of its
			// Subscribe; "PhoneNumber" needs the string argument type, or its handler stays
			// registered.
			MessagingCenter.Unsubscribe<BaseLoginViewModel>(this, "DownloadingChurchData");
			MessagingCenter.Unsubscribe<BaseLoginViewModel>(this, "DownloadingNotes");
			MessagingCenter.Unsubscribe<BaseLoginViewModel>(this, "GettingAccountData");
			MessagingCenter.Unsubscribe<BaseLoginViewModel>(this, "GoToChurchSelectCriteria");
			MessagingCenter.Unsubscribe<SetupViewModel>(this, "GoToEmailLogin");
			MessagingCenter.Unsubscribe<SetupViewModel>(this, "GoToPhoneDlg");
			MessagingCenter.Unsubscribe<PhoneDlgViewModel, string>(this, "PhoneNumber");
			MessagingCenter.Unsubscribe<BaseLoginViewModel>(this, "SyncedWithCloud");
			MessagingCenter.Unsubscribe<BaseLoginViewModel>(this, "UpdatingProfileImg");
			base.OnDisappearing();
		}


	}
}
