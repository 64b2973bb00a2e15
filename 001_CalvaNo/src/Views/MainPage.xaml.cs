/*
 * Builds the app's root tabbed page with three tabs, each hosting its own navigation stack, and
 * styles the tab bar by platform and device idiom. On iOS the unselected tab colour follows a
 * dark-theme flag sent through MessagingCenter; the constructor subscribes and OnDisappearing
 * unsubscribes.
 */
using Xamarin.Forms;
using CalvaNo.Helpers;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace CalvaNo.Views
{
    public class MainPage : Xamarin.Forms.TabbedPage
    {
        public MainPage()
        {
            // IndexOf is case-sensitive here, so only a lowercase "staging" in the URL shows the
            // alert, which is not awaited.
            if (Settings.BaseURL.IndexOf("staging") > -1)
            {
                DisplayAlert("Atention", "BaseURL is pointed to staging", "OK");
            }

            if (Device.RuntimePlatform == "Android")
            {
                BarBackgroundColor = Color.White;
                UnselectedTabColor = Color.Gray;
            }
            else if (Device.RuntimePlatform == "iOS")
            {
                // Only messages sent with an object sender and a bool payload reach this handler;
                // true selects the lighter grey.
                MessagingCenter.Subscribe<object, bool>(this, "IsDarkTheme", (s, bIsDarkTheme) =>
                {
                    UnselectedTabColor = bIsDarkTheme ? Color.FromHex("#dfdfdf") : Color.Gray;
                });
            }

            SelectedTabColor = Color.FromHex("#F39C12");

            string churchImage;
            string notesImage;
            string profileImage;

            // Any idiom other than Phone, such as tablet or desktop, gets the tablet icons.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                churchImage = "church_icon.png";
                profileImage = "profile_icon.png";
                notesImage = "notes_icon.png";
            }
            else
            {
                churchImage = "church_icon_tablet.png";
                profileImage = "profile_icon_tablet.png";
                notesImage = "notes_icon_tablet.png";
            }

            // Each tab gets its own NavigationPage, so each tab keeps a separate back stack; the
            // order of Add calls is the tab order.
            Children.Add(new Xamarin.Forms.NavigationPage(new ChurchMenu()) { Title = "Church", IconImageSource = churchImage });
            Children.Add(new Xamarin.Forms.NavigationPage(new SermonsMenu()) { Title = "Notes", IconImageSource = notesImage });
            Children.Add(new Xamarin.Forms.NavigationPage(new ProfileMenu()) { Title = "Profile", IconImageSource = profileImage });

            On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);

            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            if (Device.RuntimePlatform == "iOS")
            {
                // Matches the iOS-only subscription made in the constructor.
                MessagingCenter.Unsubscribe<object, bool>(this, "IsDarkTheme");
            }

            base.OnDisappearing();
        }
    }
}
