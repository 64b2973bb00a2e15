/*
 * Shows the prayer request entry page, makes a PrayerRequestViewModel its binding context and
 * reacts to that view model's MessagingCenter messages with alerts and back navigation.
 * Subscriptions are added in OnAppearing and removed in OnDisappearing, so the page only responds
 * while it is shown. Added public prayers are passed on as a "PrayerAdded" message after the page
 * is popped.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using CalvaNo.ViewModels;
using CalvaNo.Models;
using System.ComponentModel;
using CalvaNo.Services;
using Plugin.Connectivity;
using CalvaNo.Helpers;

namespace CalvaNo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrayerRequest : ContentPage
    {
        public PrayerRequest()
        {
            InitializeComponent();
            // This view model is the expected sender of every message handled below except
            // NavigateBack.
            BindingContext = new PrayerRequestViewModel();
            On<iOS>().SetUseSafeArea(true);
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            MessagingCenter.Subscribe<PrayerRequestViewModel>(this, "DataRequired", (sender) =>
            {
                DisplayAlert("Attention", "Please enter a Short Description and Prayer", "OK");
            });

            // This subscription is keyed on the BaseViewModel sender type, unlike the others, so
            // it only fires for messages sent as BaseViewModel.
            MessagingCenter.Subscribe<BaseViewModel>(this, "NavigateBack", (sender) =>
            {
                Navigation.PopAsync();
            });

            MessagingCenter.Subscribe<PrayerRequestViewModel, Prayer> (this, "PrayerRequestAdded", async (sender, prayer) => 
            {
                // A staff-only prayer gets a confirmation alert and is never forwarded, since it
                // should not appear in the shared list.
                if(prayer.JustStaff){
                    await DisplayAlert("Attention", "Your prayer request has been sent to the church staff.", "OK");
                }
                await Navigation.PopAsync();
                if (!prayer.JustStaff)
                {
                    // Sent after the pop, with this page as sender, so listeners get the prayer
                    // converted to a PrayersMenuItem.
                    MessagingCenter.Send(this, "PrayerAdded", (PrayersMenuItem)prayer);   
                }
            });

            MessagingCenter.Subscribe<PrayerRequestViewModel> (this, "PrayerRequestSubmitted", async (sender) => 
            {
                await DisplayAlert("Attention", "Your prayer request has been sent to the church for approval.", "OK");
                await Navigation.PopAsync();
            });

            MessagingCenter.Subscribe<PrayerRequestViewModel>(this, "ProfanityFound", (sender) => 
            {
                DisplayAlert("Attention", "Please remove profanity before submitting", "OK");
            });

            MessagingCenter.Subscribe<PrayerRequestViewModel>(this, "StaffPrayerRequest", async(sender) =>
            {
                await DisplayAlert("Attention", "Your prayer request has been sent to the church staff.", "OK");
                await Navigation.PopAsync();
            });
        }

        protected override void OnDisappearing()
        {
            // Each type argument must match its Subscribe call exactly, or that handler stays
            // registered after the page disappears.
            MessagingCenter.Unsubscribe<PrayerRequestViewModel>(this, "DataRequired");
            MessagingCenter.Unsubscribe<BaseViewModel>(this, "NavigateBack");
            MessagingCenter.Unsubscribe<PrayerRequestViewModel, Prayer>(this, "PrayerRequestAdded");
            MessagingCenter.Unsubscribe<PrayerRequestViewModel>(this, "PrayerRequestSubmitted");
            MessagingCenter.Unsubscribe<PrayerRequestViewModel>(this, "ProfanityFound");
            MessagingCenter.Unsubscribe<PrayerRequestViewModel>(this, "StaffPrayerRequest");
            base.OnDisappearing();
        }
    }
}
