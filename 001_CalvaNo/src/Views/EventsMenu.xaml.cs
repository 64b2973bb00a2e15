/*
 * Shows a list of event menu items bound to its view model, which it reinitializes each time the
 * page appears. While visible, it pops itself off the navigation stack when any BaseViewModel
 * sends "NavigateBack", and it pushes an EventDetails page for a tapped item.
 */
using System;
using CalvaNo.Models;
using CalvaNo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Essentials;

using Xamarin.Forms.Xaml;

namespace CalvaNo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventsMenu: ContentPage
    {
        private EventsMenuViewModel _vm;
        public EventsMenu()
        {
            _vm = new EventsMenuViewModel();
            InitializeComponent();
            BindingContext = _vm;
            this.On<iOS>().SetUseSafeArea(true);
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            _vm.InitializeVM();
            // The handler is removed in OnDisappearing, so it only fires while this page is
            // showing.
            MessagingCenter.Subscribe<BaseViewModel>(this, "NavigateBack", (sender) =>
            {
                Navigation.PopAsync();
            });
        }
        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<BaseViewModel>(this, "NavigateBack");

            base.OnDisappearing();

        }
        public async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var item = args.SelectedItem as EventsMenuItem;
            // Clearing the selection below raises this event again with a null item, which ends
            // here.
            if (item == null)
                return;

            await Navigation.PushAsync(new EventDetails(item));

            // Reset after the push completes, so tapping the same item again still raises the
            // event.
            EventsMenuListView.SelectedItem = null;
        }
    }
}
