/*
 * Code-behind for a team details page that builds its view model from a menu item, loads the
 * details once, and removes itself from the navigation stack when a view model sends
 * "NavigateBack" while the page is showing.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CalvaNo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TeamDetails : ContentPage
	{
		/// <summary>
		/// Set only by the menu-item constructor.
		/// </summary>
		ViewModels.TeamDetailsViewModel _vm;
		public TeamDetails ()
		{
			InitializeComponent ();
		}

		public TeamDetails (Models.TeamsMenuItem mi)
		{
			_vm = new ViewModels.TeamDetailsViewModel (mi);
            InitializeComponent();
            BindingContext = _vm;
            On<iOS>().SetUseSafeArea(true);
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Loads the details only once, so the page does not reload them when it appears again.
			if(_vm.TeamDetails == null)
				_vm.InitializeVM();

			// Active only while the page is visible, because OnDisappearing unsubscribes. A
			// message from any BaseViewModel sender removes this page.
			MessagingCenter.Subscribe<ViewModels.BaseViewModel>(this, "NavigateBack", (sender) =>
			{
				Navigation.RemovePage(this);
			});
	
		}

		protected override void OnDisappearing()
		{
			MessagingCenter.Unsubscribe<ViewModels.BaseViewModel>(this, "NavigateBack");
			base.OnDisappearing();
		}
	}
}
