/*
 * Displays a sermon search page whose view model is both the binding context and the target of
 * text-change searches. Selecting a result opens its notes page, and the selection is then
 * cleared. While the page is visible, any "NavigateBack" message from a view model removes this
 * page from navigation.
 */
using CalvaNo.Models;
using CalvaNo.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CalvaNo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchSermons : ContentPage
    {
        SearchSermonsViewModel _vm;

        public SearchSermons()
        {
            InitializeComponent();
            // The same instance is kept in _vm so event handlers reach the bound view model.
            BindingContext = _vm = new SearchSermonsViewModel();
            On<iOS>().SetUseSafeArea(true);
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Any BaseViewModel sender triggers removal; the subscription lasts only until
            // OnDisappearing.
            MessagingCenter.Subscribe<BaseViewModel>(this, "NavigateBack", (sender) => { this.Navigation.RemovePage(this); });
        }

        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<BaseViewModel>(this, "NavigateBack");
            base.OnDisappearing();
        }

        protected void SearchValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Not awaited, so each keystroke starts a search.
            _vm.SearchAsync(e.NewTextValue);
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var item = args.SelectedItem as SQLiteSermon;
            // Clearing the selection below raises this event again with null, which returns here.
            if (item == null)
                return;
            if (Device.RuntimePlatform == Device.iOS)
                await Navigation.PushAsync(new Notes(item.ID, false));
            else
                await Navigation.PushModalAsync(new Notes(item.ID, false));
            // Resetting the selection lets the same row be tapped again.
            SermonsMenuListView.SelectedItem = null;
        }
    }
}
