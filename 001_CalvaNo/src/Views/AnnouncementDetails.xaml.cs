/*
 * Shows one announcement with its contact buttons and, when comments are on, a comment list whose
 * single editor either adds or edits. The view model is built from the id and loaded once, on
 * first appearance, after which Link, Email and Call buttons are made from whichever fields are
 * filled. The view model talks back through MessagingCenter messages that the page subscribes to
 * while shown and drops when hidden. Tapping a comment opens a sheet that either loads it into the
 * editor, turning Add into Save, or deletes it after a confirmation.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using CalvaNo.Helpers;
using CalvaNo.Models;
using CalvaNo.UserControls;
using CalvaNo.ViewModels;

namespace CalvaNo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnnouncementDetails : ContentPage
    {
        AnnouncementDetailsViewModel _vm;

        /// <summary>
        /// True while the editor holds an existing comment (CurrentComment); the button then saves
        /// instead of adding.
        /// </summary>
        bool _isEditing;

        /// <summary>
        /// The view model exists before InitializeComponent and becomes the binding context after
        /// it; its data is not loaded until OnAppearing.
        /// </summary>
        public AnnouncementDetails(string id)
        {
            _vm = new AnnouncementDetailsViewModel(id);
            InitializeComponent();
            BindingContext = _vm;
            On<iOS>().SetUseSafeArea(true);
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }

        async void LoadAnnouncement()
        {
            await _vm.InitializeVM();

            // Each call adds a button only when its field has text: an announcement with an e-mail
            // address but no link or phone gets one Email button. Appending to actionButtons is
            // safe because LoadAnnouncement runs only once per page.
            AddActionButton(_vm.Announcement.ActionURL, (byte)PDHelper.ContentType.HyperLink, "\uf0c1", "Link");
            AddActionButton(_vm.Announcement.Email, (byte)PDHelper.ContentType.Email, "\uf0e0", "Email");
            AddActionButton(_vm.Announcement.Phone, (byte)PDHelper.ContentType.Phone, "\uf095", "Call");

            // Comments stays null when the church has announcement comments turned off.
            commentBox.IsVisible = _vm.Comments != null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Loaded only the first time, so returning to the page keeps the list and the editor.
            if (_vm.Announcement == null)
            {
                LoadAnnouncement();
            }

            // Subscribed on every appearance and removed in OnDisappearing, so only the visible
            // page reacts and no handler is registered twice. NavigateBack is keyed on
            // BaseViewModel, so it fires for any sender that sends it as a BaseViewModel.
            MessagingCenter.Subscribe<BaseViewModel>(this, "NavigateBack", (sender) =>
            {
                GoBack();
            });

            // The EditComment message ends edit mode: the button reads Add again and the editor is
            // emptied.
            MessagingCenter.Subscribe<AnnouncementDetailsViewModel>(this, "EditComment", (sender) =>
            {
                SetEditing(false);
                _vm.EditedComment = "";
            });

            MessagingCenter.Subscribe<AnnouncementDetailsViewModel>(this, "ClearCommentEditor", (sender) =>
            {
                _vm.EditedComment = "";
            });

            MessagingCenter.Subscribe<AnnouncementDetailsViewModel>(this, "MutedMsg", (sender) =>
            {
                DisplayAlert("Attention", Settings.MutedMsg, "OK");
            });

            MessagingCenter.Subscribe<AnnouncementDetailsViewModel>(this, "ProfanityFound", (sender) =>
            {
                DisplayAlert("Attention", "Please remove profanity before submitting", "OK");
            });
        }

        protected override void OnDisappearing()
        {
            // Each Unsubscribe must name the same sender type and message as its Subscribe in
            // OnAppearing; a mismatch would leave the old handler live and double it on the next
            // appearance.
            MessagingCenter.Unsubscribe<BaseViewModel>(this, "NavigateBack");
            MessagingCenter.Unsubscribe<AnnouncementDetailsViewModel>(this, "EditComment");
            MessagingCenter.Unsubscribe<AnnouncementDetailsViewModel>(this, "ClearCommentEditor");
            MessagingCenter.Unsubscribe<AnnouncementDetailsViewModel>(this, "MutedMsg");
            MessagingCenter.Unsubscribe<AnnouncementDetailsViewModel>(this, "ProfanityFound");
            base.OnDisappearing();
        }

        void OnAddComment(object sender, EventArgs e)
        {
            // The same button serves both modes: in edit mode it runs the EditComment command with
            // no parameter, otherwise it calls AddComment.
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
            var comment = args.SelectedItem as AnnouncementCommentDisplay;
            if (comment == null)
            {
                return;
            }

            // Clearing the selection lets the same row be tapped again; the null selection this
            // raises is ignored above.
            commentsListView.SelectedItem = null;

            var options = new List<string>();
            // The sheet lists only the allowed actions: a comment with CanDelete but not CanEdit
            // offers just Delete, and one with neither shows no sheet at all.
            if (comment.CanEdit)
            {
                options.Add("Edit");
            }
            if (comment.CanDelete)
            {
                options.Add("Delete");
            }
            if (options.Count == 0)
            {
                return;
            }

            // DisplayActionSheet returns the tapped button's text; Cancel, or dismissing the
            // sheet, matches neither branch and changes nothing.
            string action = await DisplayActionSheet("Comment", "Cancel", null, options.ToArray());
            if (action == "Edit")
            {
                // CurrentComment marks which comment the Save button will update, and the editor
                // is filled with that comment's current text.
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

        void SetEditing(bool isEditing)
        {
            _isEditing = isEditing;
            addCommentButton.Text = isEditing ? "Save" : "Add";
        }

        void AddActionButton(string content, byte contentType, string icon, string text)
        {
            if (string.IsNullOrEmpty(content))
            {
                return;
            }

            actionButtons.Children.Add(new FramedButton(new BtnCtrlParams
            {
                ContentType = contentType,
                Content = content,
                HasIcon = true,
                IconText = icon,
                BtnText = text,
                FrameBtnStyle = AppResource("frameBtn"),
                FrameInverseBtnStyle = AppResource("frameInverseBtn"),
                AppColor = AppResource("appColor"),
                AppTextColor = AppResource("appTextColor")
            }));
        }

        /// <summary>
        /// The indexer of Application.Resources sees only its own level; TryGetValue also searches
        /// the merged theme and AppStyles, where these keys live.
        /// </summary>
        static object AppResource(string key)
        {
            Xamarin.Forms.Application.Current.Resources.TryGetValue(key, out object value);
            return value;
        }

        void GoBack()
        {
            // Opened from a notification, the page is the root of its own NavigationPage and has
            // nothing to go back to, so the tabs are shown instead.
            if (Navigation.NavigationStack.Count <= 1)
            {
                // Replacing MainPage drops this page's whole navigation stack.
                Xamarin.Forms.Application.Current.MainPage = new MainPage();
            }
            else
            {
                Navigation.PopAsync();
            }
        }
    }
}
