/*
 * Code-behind for a page listing announcements, bound to a new view model that loads its list on
 * the first appearance that finds the list null. While visible, the page removes itself from the
 * navigation stack on a "NavigateBack" message from any BaseViewModel. Tapping a row opens its
 * details by ID; delete and edit show a Yes/No alert with the item's title.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalvaNo.Views;
using CalvaNo.ViewModels;
using CalvaNo.Models;


namespace CalvaNo.Views {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class AnnouncementsMenu : ContentPage {
		
		AnnouncementsMenuViewModel _vm;
		
		public AnnouncementsMenu() {
			_vm = new AnnouncementsMenuViewModel();
			
			InitializeComponent ();
			BindingContext = _vm;
			Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
			Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
		}
		
		
		protected override void OnAppearing() {
			base.OnAppearing();

			// Skips reloading when the view model already holds a list, so later appearances reuse
			// it.
			if (_vm.AnnouncementsMenu == null) {
				_vm.InitializeVM();
			}

			// swipe to go back functionality
			MessagingCenter.Subscribe<BaseViewModel>
			(this,
			 "NavigateBack",
			 (sender) => {
			   Navigation.RemovePage(this);
			 }
			);
		}


		// unsubscribe to MessagingCenter converts this to a one-way navigation
		protected override void OnDisappearing() {
			// Without this, the hidden page would stay subscribed and still react to
			// "NavigateBack".
			MessagingCenter.Unsubscribe<BaseViewModel>
			(this,
			 "NavigateBack");
			base.OnDisappearing();
		}


		public async void OnItemDelete(object sender, EventArgs e) {
			MenuItem t = sender as MenuItem;
			// The row's AnnouncementsMenuItem arrives as the MenuItem's CommandParameter.
			var itemToDel = t.CommandParameter as AnnouncementsMenuItem;

			await DisplayAlert("Delete this announcement?", itemToDel.Title, "Yes", "No");
		}

		public async void OnItemEdit(object sender, EventArgs e) {
			MenuItem t = sender as MenuItem;
			var itemToEdit = t.CommandParameter as AnnouncementsMenuItem;

			await DisplayAlert("Edit this announcement?", itemToEdit.Title, "Yes", "No");
		}


		public async void OnItemSelected(object sender, SelectedItemChangedEventArgs args) {
			AnnouncementsMenuItem anncmItem = args.SelectedItem as AnnouncementsMenuItem;
			
			if (anncmItem == null) {
				return; // selected Item = null by default
			}

			await Navigation.PushAsync(new AnnouncementDetails(anncmItem.ID)); // when selected item -> not null -> Selected -> Announcement Details page
			
			// Clearing the selection lets the same row be tapped again; the resulting null
			// selection returns early above.
			AnnouncementsMenuListView.SelectedItem = null;
		}

	}
}
