/*
 * Shows profile questions from ProfileViewModel on a Xamarin.Forms page. The questions load once
 * when the page first appears, and ConnectCtrls builds them into mainStackLayout, or NoDataMsg
 * shows if nothing arrives. While the page is visible it listens on MessagingCenter to pop itself
 * or rebuild child controls.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using CalvaNo.ViewModels;
using CalvaNo.UserControls;
using CalvaNo.Models;

namespace CalvaNo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Profile : ContentPage
    {
		ProfileViewModel _vm;

		public Profile()
        {
			_vm = new ProfileViewModel();
			InitializeComponent();
            BindingContext = _vm;
			On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
		}
		/// <summary>
		/// This is async void, so OnAppearing does not wait for it, and IsBusy clears only after
		/// the controls are built.
		/// </summary>
		async void InitialQuestions()
		{
			_vm.IsBusy = true;
			await _vm.GetQuestions();

			if (_vm.Connect == null)
            {
                NoDataMsg.IsVisible = true;
            }
            else
            {
				var connectCtrls = new ConnectCtrls();
                connectCtrls.BuildQuestions(mainStackLayout, _vm);
            }
			_vm.IsBusy = false;
		}
		protected override void OnAppearing()
        {
            base.OnAppearing();
			// Connect stays null until a load succeeds, so returning to the page skips reloading,
			// while a failed load retries on every appearance.
			if (_vm.Connect == null)
			{
				InitialQuestions();
			}
            // Each subscription here is removed in OnDisappearing, so repeated appearances do not
            // stack duplicate handlers.
            MessagingCenter.Subscribe<BaseViewModel>(
				this, "NavigateBack", (sender) => {
					Navigation.PopAsync();
				});
            MessagingCenter.Subscribe<ProfileViewModel>(
                this, "RefreshChildren", (sender) =>
                {
					var connectCtrls = new ConnectCtrls();
                    connectCtrls.RefreshChildren(_vm);
                });
		}
        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<BaseViewModel>(this, "NavigateBack");
            MessagingCenter.Unsubscribe<ProfileViewModel>(this, "RefreshChildren");
			base.OnDisappearing();
        }
	}
}
