using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using CalvaNo.Helpers;
using CalvaNo.Models;
using CalvaNo.ViewModels;

namespace CalvaNo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrayerComments : ContentPage
    {
        PrayerCommentsViewModel _vm;

        /// <summary>
        /// True while the editor holds an existing comment (CurrentComment); the button then saves
        /// instead of adding.
        /// </summary>
        bool _isEditing;

        public PrayerComments(string id)
        {
            _vm = new PrayerCommentsViewModel(id);
            InitializeComponent();
            BindingContext = _vm;
            On<iOS>().SetUseSafeArea(true);
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }

        async void LoadPrayer()
        {
            await _vm.InitializeVM();

            // Staff may have edited the text; their version is shown instead of the original.
            prayerText.Text = string.IsNullOrEmpty(_vm.PrayerRequest.EditedDesciption) ? _vm.PrayerRequest.Description : _vm.PrayerRequest.EditedDesciption;

            // Comments stays null when the church has prayer comments turned off.
            commentBox.IsVisible = _vm.Comments != null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Loaded only the first time, so returning to the page keeps the list and the editor.
            if (_vm.PrayerRequest == null)
            {
                LoadPrayer();
            }

            MessagingCenter.Subscribe<BaseViewModel>(this, "NavigateBack", (sender) =>
            {
                GoBack();
            });

            MessagingCenter.Subscribe<PrayerCommentsViewModel>(this, "EditComment", (sender) =>
            {
                SetEditing(false);
                _vm.EditedComment = "";
            });

            MessagingCenter.Subscribe<PrayerCommentsViewModel>(this, "ClearCommentEditor", (sender) =>
            {
                _vm.EditedComment = "";
            });

            MessagingCenter.Subscribe<PrayerCommentsViewModel>(this, "MutedMsg", (sender) =>
            {
                DisplayAlert("Attention", Settings.MutedMsg, "OK");
            });

            MessagingCenter.Subscribe<PrayerCommentsViewModel>(this, "ProfanityFound", (sender) =>
            {
                DisplayAlert("Attention", "Please remove profanity before submitting", "OK");
            });
        }

        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<BaseViewModel>(this, "NavigateBack");
            MessagingCenter.Unsubscribe<PrayerCommentsViewModel>(this, "EditComment");
            MessagingCenter.Unsubscribe<PrayerCommentsViewModel>(this, "ClearCommentEditor");
            MessagingCenter.Unsubscribe<PrayerCommentsViewModel>(this, "MutedMsg");
            MessagingCenter.Unsubscribe<PrayerCommentsViewModel>(this, "ProfanityFound");
            base.OnDisappearing();
        }

        void OnAddComment(object sender, EventArgs e)
        {
            if (_isEditing)
            {
                _vm.EditComment.Execute(null);
            }
            else
            {
                _vm.AddComment();
            }
        }

        async void OnCommentSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var comment = args.SelectedItem as PrayerCommentDisplay;
            if (comment == null)
            {
                return;
            }

            // Clearing the selection lets the same row be tapped again; the null selection this
            // raises is ignored above.
            commentsListView.SelectedItem = null;

            // Only the member's own comments (CanEdit) can be edited or deleted.
            if (!comment.CanEdit)
            {
                return;
            }

            string action = await DisplayActionSheet("Comment", "Cancel", null, "Edit", "Delete");
            if (action == "Edit")
            {
                _vm.CurrentComment = comment;
                _vm.EditedComment = comment.Comment;
                SetEditing(true);
            }
            else if (action == "Delete")
            {
                if (await DisplayAlert("Attention", "Delete this comment?", "Yes", "No"))
                {
                    // DeleteComment clears CurrentComment, so an edit in progress ends with it.
                    _vm.CurrentComment = comment;
                    await _vm.DeleteComment();
                    SetEditing(false);
                    _vm.EditedComment = "";
                }
            }
        }

        async void OnDeletePrayer(object sender, EventArgs e)
        {
            if (!await DisplayAlert("Attention", "Delete this prayer request?", "Yes", "No"))
            {
                return;
            }

            await _vm.DeletePrayer();
            if (_vm.HasError)
            {
                await DisplayAlert("System Error", _vm.ErrMsg, "OK");
                return;
            }

            if (Navigation.NavigationStack.Count <= 1)
            {
                Xamarin.Forms.Application.Current.MainPage = new MainPage();
            }
            else
            {
                // PrayersMenu listens only while it is shown, so the message goes out after the pop.
                await Navigation.PopAsync();
            }
            MessagingCenter.Send<PrayerComments, string>(this, "PrayerDeleted", _vm.PrayerID);
        }

        void SetEditing(bool isEditing)
        {
            _isEditing = isEditing;
            addCommentButton.Text = isEditing ? "Save" : "Add";
        }

        void GoBack()
        {
            // Opened from a notification, the page is the root of its own NavigationPage and has
            // nothing to go back to, so the tabs are shown instead.
            if (Navigation.NavigationStack.Count <= 1)
            {
                Xamarin.Forms.Application.Current.MainPage = new MainPage();
            }
            else
            {
                Navigation.PopAsync();
            }
        }
    }
}
