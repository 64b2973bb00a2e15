using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalvaNo.ViewModels;
using CalvaNo.Models;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using CalvaNo.UserControls;

namespace CalvaNo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnnouncementsAdminMenu : ContentPage
    {
        AnnouncementsAdminMenuViewModel _vm;
        public AnnouncementsAdminMenu()
        {
            _vm = new AnnouncementsAdminMenuViewModel();

            InitializeComponent();

            BindingContext = _vm;

            // Keeps content clear of the iOS notch and home indicator, since the navigation bar is
            // hidden below.
            On<iOS>().SetUseSafeArea(true);

            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }

        //in order for ViewModel MessagingCenter Subscriptions to work
        //each View must have their own Subscribe and Unsubscribe
        //with this being inside OnAppear and OnDisappear
        //Otherwise, same class Views will be using the same subscription and affect other places
        protected override void OnAppearing()
        {
            base.OnAppearing();

            //first initialize the view model, so that it can check if the view can be used
            _vm.InitializeVM();


            // The handler removes this page directly, so any view model sending NavigateBack pops
            // every subscribed page that is currently appearing, not just its own.
            MessagingCenter.Subscribe<BaseViewModel>(this, "NavigateBack", (sender) =>
            {
               Navigation.RemovePage(this);                

            });


            MessagingCenter.Subscribe<AnnouncementsAdminMenuViewModel>(this, "GoToAddAnnouncement", async (sender) =>
            {
                //initialize as blank
                await Navigation.PushAsync(new AnnouncementAdmin(""));

            });

        }

        /// <summary>
        /// Unsubscribing here pairs with OnAppearing, so a page hidden under another pushed page
        /// stops reacting to NavigateBack meant for the top page.
        /// </summary>
        protected override void OnDisappearing()
        {
            //unsubscribe from subscriptions
            MessagingCenter.Unsubscribe<BaseViewModel>(this, "NavigateBack");
            MessagingCenter.Unsubscribe<AnnouncementsAdminMenuViewModel>(this, "GoToAddAnnouncement");

            base.OnDisappearing();
        }

        public async void OnItemDelete(object sender, EventArgs e)
        {
            // CommandParameter is bound to the whole list item, so the cast yields the
            // announcement for the row whose context action was tapped.
            AnnouncementsMenuItem announcementsMenuItem = ((MenuItem)sender).CommandParameter as AnnouncementsMenuItem;

            // Deletion runs only when the user picks Yes; the view model receives the image name
            // as well as the ID.
            if (await DisplayAlert("Delete this announcement?", announcementsMenuItem.Title, "Yes", "No"))
            {
                await _vm.DeleteAsync(announcementsMenuItem.ID, announcementsMenuItem.ImgNm);
            }
        }

        //logic to edit announcement
        //pushes Admin page
        public async void OnItemEdit(object sender, EventArgs e)
        {
            AnnouncementsMenuItem announcementsMenuItem = ((MenuItem)sender).CommandParameter as AnnouncementsMenuItem;

            await Navigation.PushAsync(new AnnouncementAdmin(announcementsMenuItem.ID));

        }

        //navigate to announcement page when announcement is selected
        public async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            AnnouncementsMenuItem item = args.SelectedItem as AnnouncementsMenuItem;
            if (item == null)
            {
                return;
            }

            // Pushing happens before deselecting; clearing SelectedItem fires ItemSelected again
            // with null, which the check above returns on.
            await Navigation.PushAsync(new AnnouncementDetails(item.ID));

            // Manually deselect item
            AnnouncementsAdminMenuListView.SelectedItem = null;
        }
    }
}
