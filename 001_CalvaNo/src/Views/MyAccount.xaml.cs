/*
 * Builds the account page around a new MyAccountViewModel, sets the spouse fields' visibility from
 * the member's married state, and, while the page is showing, pops itself off the navigation stack
 * when any BaseViewModel sends "NavigateBack".
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using CalvaNo.ViewModels;
using CalvaNo.UserControls;

namespace CalvaNo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyAccount : ContentPage
    {
        public MyAccount()
        {
            InitializeComponent();

            // Must come before IsMarried_Checked, which casts BindingContext and reads Member from
            // it.
            BindingContext = new MyAccountViewModel();
            IsMarried_Checked();

            On<iOS>().SetUseSafeArea(true);
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Paired with the Unsubscribe in OnDisappearing, so the page pops only while it is on
            // screen.
            MessagingCenter.Subscribe<BaseViewModel>(this, "NavigateBack", (sender) => Navigation.PopAsync());
        }
        
        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<BaseViewModel>(this, "NavigateBack");

            base.OnDisappearing();
        }
        
        public void IsMarried_Checked()
        {
            // Both spouse controls start hidden in the XAML and follow the member's married state
            // together, so they always show or hide as a pair.
            lblSpouseEmail.IsVisible = frmSpouseEmail.IsVisible = ((MyAccountViewModel)BindingContext).Member.IsMarried;
        }
    }
}
