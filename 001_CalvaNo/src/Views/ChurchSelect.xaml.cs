/*
 * A Xamarin.Forms page, bound to a new ChurchSelectViewModel and shown without a navigation bar,
 * that pops itself off the navigation stack whenever any BaseViewModel sends "NavigateBack" while
 * the page is on screen.
 */
using CalvaNo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalvaNo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChurchSelect : ContentPage
    {
        public ChurchSelect()
        {
            InitializeComponent();
            BindingContext = new ChurchSelectViewModel();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This subscription is paired with the unsubscribe in OnDisappearing, so the handler
            // is only active while this page is visible.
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
    }
}
