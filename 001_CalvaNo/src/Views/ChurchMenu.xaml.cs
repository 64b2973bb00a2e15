/*
 * Church menu page: it creates and binds its view model, hides the navigation bar and keeps
 * content inside the iOS safe area. When a list item is selected, an item with non-empty content
 * opens a link, email or phone dialer. An item without content is routed by its feature ID, either
 * to a tab of the enclosing tabbed page or to a pushed page. Selection is then cleared.
 */
using CalvaNo.Helpers;
using CalvaNo.Models;
using CalvaNo.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CalvaNo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChurchMenu : ContentPage
    {
        private ChurchMenuViewModel _vm;

        public ChurchMenu()
        {
            _vm = new ChurchMenuViewModel();
            InitializeComponent();
            BindingContext = _vm;
            this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The view model is initialized only while Church is still null, so coming back to
            // this page skips that step once Church has been set.
            if (_vm.Church == null)
            {
                _vm.InitializeVM();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        public async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            // Clearing SelectedItem below raises this event again with a null item, and this type
            // check ignores that call.
            if (!(args.SelectedItem is Feature feat))
                return;

            string strErr;

            // Items with non-empty Content are handled only by their ContentType, and FeatureID is
            // not looked at.
            if (feat.Content.Length > 0)
            {
                switch (feat.ContentType)
                {
                    case (byte)PDHelper.ContentType.HyperLink:
                        await AppUtilities.OpenHyperLink(feat.Content);
                        break;

                    case (byte)PDHelper.ContentType.Email:
                        await AppUtilities.OpenEmailApp(new[] { feat.Content });
                        break;

                    case (byte)PDHelper.ContentType.Phone:
                        // An empty string from the dialer helper means success; any other text is
                        // shown to the user as the error.
                        strErr = AppUtilities.OpenPhoneDialer(feat.Content);
                        if (strErr.Length > 0)
                            await DisplayAlert("System Error", strErr, "OK");
                        break;

                    default:
                        break;
                }

                // Clearing the selection lets the same row be tapped again, since the event only
                // fires when the selection changes.
                ChurchMenuListView.SelectedItem = null;
                return;
            }

            switch (feat.FeatureID)
            {
                case (byte)PDHelper.FeatureIDEnum.Messages:
                    GoToTab((int)ChurchMenuViewModel.TabIdxEnum.Messages);
                    break;

                case (byte)PDHelper.FeatureIDEnum.PrayerRequests:
                    await Navigation.PushAsync(new PrayersMenu());
                    break;

                case (byte)PDHelper.FeatureIDEnum.CCard:
                    await Navigation.PushAsync(new CCard());
                    break;

                case (byte)PDHelper.FeatureIDEnum.Events:
                    await Navigation.PushAsync(new EventsMenu());
                    break;

                case (byte)PDHelper.FeatureIDEnum.Teams:
                    await Navigation.PushAsync(new TeamsMenu());
                    break;

                case (byte)PDHelper.FeatureIDEnum.Website:
                    GoToTab((int)ChurchMenuViewModel.TabIdxEnum.Website);
                    break;

                // The admin flag picks between the admin and the regular announcements page.
                case (byte)PDHelper.FeatureIDEnum.Announcements:
                    if (Settings.IsAdmin)
                        await Navigation.PushAsync(new AnnouncementsAdminMenu());
                    else
                        await Navigation.PushAsync(new AnnouncementsMenu());
                    break;

                default:
                    await DisplayAlert("" + feat.FeatureID + " " + feat.Title, "Not yet implmented...", "OK");
                    break;
            }
            ChurchMenuListView.SelectedItem = null;
        }

        private void GoToTab(int idx)
        {
            // This expects the page's grandparent to be a TabbedPage (for example, this page
            // inside a NavigationPage that is a tab). The cast throws otherwise, and idx must be a
            // valid index into the tab's children.
            Xamarin.Forms.TabbedPage tp = (Xamarin.Forms.TabbedPage)Parent.Parent;
            tp.CurrentPage = tp.Children[idx];
        }
    }
}
