/*
 * Shows the user's sermon notes list and talks to its view model through MessagingCenter messages.
 * The constructor builds the view model once. Each appearance reloads the list and subscribes to
 * messages that switch between the empty-list message and the icons, open the new-sermons and
 * search pages, or reload after a notes page reports back. Disappearing removes every
 * subscription. The delete, select and sort handlers ask the user first, then call the view model
 * or store a new sort code and reload.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

using CalvaNo.ViewModels;
using CalvaNo.Helpers;
using CalvaNo.Models;

namespace CalvaNo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SermonsMenu : ContentPage
    {
        SermonsMenuViewModel _vm;

        public SermonsMenu()
        {
            InitializeComponent();

            // This check runs only at construction, so the icon's visibility is not updated on
            // later appearances.
            if (Settings.IsSubscriptionExpired)
            {
                NewSermonsIcon.IsVisible = false;
            }
            
            BindingContext = _vm = new SermonsMenuViewModel(false);
            // Keeps content inside the iOS safe area and hides the bar of any NavigationPage
            // hosting this page.
            On<iOS>().SetUseSafeArea(true);
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Reloading on every appearance means edits made on pages pushed from here show up on
            // return.
            _vm.InitializeVM();


            MessagingCenter.Subscribe<SermonsMenuViewModel>(this, "CheckData", (sender) => {

                // Either the icons or the message shows, so a page that gains or loses its last
                // sermon switches between them.
                if (_vm.SermonsMenu == null || _vm.SermonsMenu.MenuItems.Count == 0)
                {
                    NoDataMsg.Text = "You have not taken notes on any sermons...";
                    NoDataMsg.IsVisible = true;
                    searchIcon.IsVisible = false;
                    sortIcon.IsVisible = false;
                }
                else
                {
                    NoDataMsg.IsVisible = false;
                    searchIcon.IsVisible = true;
                    sortIcon.IsVisible = true;
                }
            });


            MessagingCenter.Subscribe<SermonsMenuViewModel>(this, "GoToNewSermonsMenu", async (sender) => {

                await Navigation.PushAsync(new NewSermonsMenu());
            });


            MessagingCenter.Subscribe<SermonsMenuViewModel>(this, "GoToSearchSermons", async (sender) => {

                await Navigation.PushAsync(new SearchSermons());
            });


            // Both messages trigger the same reload. One comes from the notes view model and the
            // other from the Notes page.
            MessagingCenter.Subscribe<NotesViewModel>(this, "NavigateBack", (sender) => { _vm.InitializeVM(); });

            MessagingCenter.Subscribe<Notes>(this, "ResortSermonMenu", (sender) => { _vm.InitializeVM(); });
        }


        protected override void OnDisappearing()
        {
            // Each subscription in OnAppearing needs a matching unsubscribe here, with the same
            // sender type and message name. Otherwise every new appearance would add another
            // handler for the same message.
            MessagingCenter.Unsubscribe<SermonsMenuViewModel>(this, "CheckData");
            MessagingCenter.Unsubscribe<SermonsMenuViewModel>(this, "GoToNewSermonsMenu");
            MessagingCenter.Unsubscribe<SermonsMenuViewModel>(this, "GoToSearchSermons");
            MessagingCenter.Unsubscribe<NotesViewModel>(this, "NavigateBack");
            MessagingCenter.Unsubscribe<Notes>(this, "ResortSermonMenu");
            base.OnDisappearing();
        }

        
        public async void OnItemDelete(System.Object sender, System.EventArgs e)
        {
            var sermon = ((MenuItem)sender).CommandParameter as SQLiteSermon;

            bool action = await DisplayAlert("Delete this sermon?", sermon.Title, "Yes", "No");

            // Nothing is deleted when the user answers No.
            if (action)
            {
                _vm.DeleteSermonNotes(sermon.ID);
            }
        }


        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            SQLiteSermon selectedSermonNotes = args.SelectedItem as SQLiteSermon;
            if (selectedSermonNotes == null)
                return;

            // On iOS the notes page is pushed onto the navigation stack; on other platforms it
            // opens modally.
            if (Device.RuntimePlatform == Device.iOS)
                await Navigation.PushAsync(new Notes(selectedSermonNotes.ID, false));
            else
                await Navigation.PushModalAsync(new Notes(selectedSermonNotes.ID, false));

            // Clearing the selection lets the same sermon be tapped again. This fires the event
            // with a null item, which the check above ignores.
            SermonsMenuListView.SelectedItem = null;
        }

        async void SortByMenu(object sender, EventArgs e)
        {
            // Code 2 means date given; any other value is described as date modified.
            string desc = Settings.SermonsSortCode == 2 ? "Currently sorted by date given." : "Currently sorted by date modified.";

            // Cancel or dismissing the sheet matches neither branch, so the sort order stays the
            // same.
            string action = await DisplayActionSheet(desc, "Cancel", null, "Sort by date given", "Sort by date modified");
            if (action == "Sort by date given")
            {
                Settings.SermonsSortCode = 2;
                _vm.InitializeVM();
            }
            else if (action == "Sort by date modified")
            {
                Settings.SermonsSortCode = 1;
                _vm.InitializeVM();
            }
        }
    }
}
