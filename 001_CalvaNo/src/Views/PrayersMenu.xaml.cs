/*
 * Shows the prayer list page, creating its view model once and binding it as the page's context.
 * While the page is visible, it listens on MessagingCenter for requests to go back, open the
 * prayer request page, show the muted notice, and add or remove list items. It drops those
 * listeners when hidden, so each appearance subscribes afresh. Tapping an item opens its comments
 * page.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using CalvaNo.ViewModels;
using CalvaNo.Helpers;
using CalvaNo.Models;
using System.Linq;

namespace CalvaNo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PrayersMenu : ContentPage
	{
		PrayersMenuViewModel _vm;

		public PrayersMenu ()
		{
			_vm = new PrayersMenuViewModel();
            InitializeComponent();
			BindingContext = _vm;

            //Keep menu below Status Bar
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);

        }


		protected override void OnAppearing()
        {
			base.OnAppearing();


            // The list loads only on the first appearance, so returning from a pushed page keeps
            // the existing items.
            if (_vm.PrayersMenu == null)
            {
                _vm.InitializeVM();
            }

            MessagingCenter.Subscribe<BaseViewModel>(this, "NavigateBack", (sender) => {
				Navigation.RemovePage(this); 
			});

            MessagingCenter.Subscribe<PrayersMenuViewModel>(this, "GoToPrayerRequest", (sender) => {
                Navigation.PushAsync(new PrayerRequest());
            });

            MessagingCenter.Subscribe<PrayersMenuViewModel>(this, "MutedMsg", (sender) => {
                DisplayAlert("Attention", Helpers.Settings.MutedMsg, "OK");
            });

            MessagingCenter.Subscribe<PrayerRequest, PrayersMenuItem>(this, "PrayerAdded", (sender, mi) =>
            {
                // Index 0 places a newly added prayer at the top of the list.
                _vm.PrayersMenu.Insert(0, mi);
            });

            MessagingCenter.Subscribe<PrayerComments, string>(this, "PrayerDeleted", (sender, id) =>
            {
                // First throws if no item carries the deleted ID.
                _vm.PrayersMenu.Remove(_vm.PrayersMenu.First(x => x.ID == id));
            });

        }



        protected override void OnDisappearing()
		{
			// Unsubscribing here keeps handlers from firing while hidden and stops the next
			// OnAppearing from registering them twice.
			MessagingCenter.Unsubscribe<BaseViewModel>(this, "NavigateBack");
            MessagingCenter.Unsubscribe<PrayersMenuViewModel>(this, "GoToPrayerRequest");
            MessagingCenter.Unsubscribe<PrayersMenuViewModel>(this, "MutedMsg");
            MessagingCenter.Unsubscribe<PrayerRequest, PrayersMenuItem>(this, "PrayerAdded");
            MessagingCenter.Unsubscribe<PrayerComments, string>(this, "PrayerDeleted");
            base.OnDisappearing();
		}



        public async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var item = args.SelectedItem as PrayersMenuItem;

            if (item == null) { return; }
            await Navigation.PushAsync(new PrayerComments(item.ID));
            // Clearing the selection lets the same item be tapped again, since the event fires
            // only on a change.
            PrayersMenuListView.SelectedItem = null;
        }



    }
}
