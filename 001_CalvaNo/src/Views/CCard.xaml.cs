/*
 * Builds a question form on demand. When the page appears and the view model has no Connect data
 * yet, it fetches questions while online. It then shows a no-data message, or places the generated
 * question controls between two Submit buttons that pass Connect to SaveCommand. While visible,
 * the page pops itself off the navigation stack when any BaseViewModel sends "NavigateBack".
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using CalvaNo.UserControls;
using CalvaNo.ViewModels;
using CalvaNo.Helpers;

namespace CalvaNo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CCard : ContentPage
	{
		CCardViewModel _vm;

		public CCard()
		{
			//Instatiate
			_vm = new CCardViewModel();
			BindingContext = _vm;

			//Build page
			InitializeComponent();

			//Change to false if you want status bar to overlay top of screen
			On<iOS>().SetUseSafeArea(true);

            //Hide built in NavigationBar because using Custom
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
		}

		/// <summary>
		/// Being async void, OnAppearing cannot await it and returns while loading continues;
		/// IsBusy marks that span. When offline, nothing is built and IsBusy is cleared straight
		/// away.
		/// </summary>
		async void InitialQuestions()
		{
			_vm.IsBusy = true;
			if (_vm.IsOnline)
			{
				#region Save Button
				CustomButton saveBtnTop = new CustomButton()
				{
					BindingContext = _vm,
					Margin = new Thickness(5.0, 0.0),
					CornerRadius = 15,
					BorderWidth = 2,
					BorderColor = Color.Orange,
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(CustomButton)),
					WidthRequest = 100,
					TextColor = Color.White,
					BackgroundColor = Color.Orange,
					Text = "Submit",
				};
				// The parameter binds to the view model's Connect, so SaveCommand receives the
				// loaded data rather than a fixed value.
				saveBtnTop.SetBinding(CustomButton.CommandParameterProperty, "Connect");
				saveBtnTop.SetBinding(CustomButton.CommandProperty, "SaveCommand");

				//Save top <ContentView>
				StackLayout slTopSubmit = new StackLayout
				{
					HorizontalOptions = LayoutOptions.Center
				};
				slTopSubmit.Children.Add(saveBtnTop);

				//Save bottom <ContentView>
				CustomButton saveBtnBottom = new CustomButton()
				{
					BindingContext = _vm,
					Margin = new Thickness(5.0, 0.0),
					CornerRadius = 15,
					BorderWidth = 2,
					BorderColor = Color.Orange,
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(CustomButton)),
					WidthRequest = 100,
					TextColor = Color.White,
					BackgroundColor = Color.Orange,
					Text = "Submit",
				};
				saveBtnBottom.SetBinding(CustomButton.CommandParameterProperty, "Connect");
				saveBtnBottom.SetBinding(CustomButton.CommandProperty, "SaveCommand");

				//Save bottom <ContentView>
				StackLayout slBottomSubmit = new StackLayout
				{
					HorizontalOptions = LayoutOptions.Center
				};
				slBottomSubmit.Children.Add(saveBtnBottom);
				#endregion

				await _vm.GetQuestions();

				// A null Connect after loading means no questions came back, so only the message
				// is shown and both prepared buttons are dropped.
				if (_vm.Connect == null)
				{
					NoDataMsg.IsVisible = true;
				}
				else
				{
					// Order sets the layout: the top button first, then the questions that
					// BuildQuestions appends to the same layout, then the bottom button.
					mainStackLayout.Children.Add(slTopSubmit);

					ConnectCtrls cc = new ConnectCtrls();
					cc.BuildQuestions(mainStackLayout, _vm);

					mainStackLayout.Children.Add(slBottomSubmit);
				}
			}
			_vm.IsBusy = false;
		}

		#region Overrides
		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Loading runs only while Connect is null, so returning to the page does not add a
			// second copy of the controls, while an offline or empty load is tried again on the
			// next appearance.
			if (_vm.Connect == null)
			{
				InitialQuestions();
			}

			MessagingCenter.Subscribe<BaseViewModel>(this, "NavigateBack", (sender) =>
			{
				Navigation.PopAsync();
			});
		}

		protected override void OnDisappearing()
		{
			// Pairs with the subscription in OnAppearing, so a hidden page no longer pops
			// navigation.
			MessagingCenter.Unsubscribe<BaseViewModel>(this, "NavigateBack");
			base.OnDisappearing();
		}
		#endregion
	}
}
