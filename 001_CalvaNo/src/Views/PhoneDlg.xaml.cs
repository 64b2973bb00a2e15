/*
 * Code-behind for a page bound to a PhoneDlgViewModel that hides its navigation bar, keeps iOS
 * content inside the safe area, and pops itself when a BaseViewModel sends NavigateBack while it
 * is shown.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

using CalvaNo.Helpers;
using CalvaNo.ViewModels;

namespace CalvaNo.Views
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PhoneDlg : ContentPage
	{
		PhoneDlgViewModel _vm;
		
		public PhoneDlg ()
		{
			_vm = new PhoneDlgViewModel();
			InitializeComponent ();
			this.BindingContext = _vm;
			On<iOS>().SetUseSafeArea(true);
			Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			MessagingCenter.Subscribe<BaseViewModel>(this, "NavigateBack", (sender) =>{
				Navigation.PopAsync();
			});
		}

		protected override void OnDisappearing()
		{
			// Pairs with the subscription made on appearing, so the page stops reacting to
			// NavigateBack once it is hidden.
			MessagingCenter.Unsubscribe<BaseViewModel>(this, "NavigateBack");
			base.OnDisappearing();
		}
	}
}
