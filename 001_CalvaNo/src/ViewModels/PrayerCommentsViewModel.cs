/*
 * Shows one prayer request with its comments and lets the user add, edit and delete comments or
 * delete the prayer, all through the prayers repository. InitializeVM must run first. It loads
 * PrayerRequest, which AddComment reads, and it loads Comments, which the comment operations
 * change, but only when Settings enables prayer comments. CurrentComment and EditedComment must be
 * set before editing or deleting. Comment text passes IsValidComment before any save. Outcomes
 * reach the page as messages or through ErrMsg.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

using CalvaNo.Helpers;
using CalvaNo.Models;
using CalvaNo.Services.Interfaces;
using CalvaNo.Services;

namespace CalvaNo.ViewModels
{
    public class PrayerCommentsViewModel : BaseViewModel
    {
        #region Attributes, Properties, & Commands

        private IPrayersRepository _repo = new RepositoryLocator().GetService<IPrayersRepository>();
        private IBannedTextRepository _bannedTextRepo = new RepositoryLocator().GetService<IBannedTextRepository>();



        public ICommand EditComment { get { return _editComment; } set { SetProperty<ICommand>(ref _editComment, value); } } ICommand _editComment;


        public PrayerCommentDisplay CurrentComment { get { return _currentComment; } set { SetProperty<PrayerCommentDisplay>(ref _currentComment, value); } } PrayerCommentDisplay _currentComment;
        public string PrayerID { get { return _prayerID; } set { SetProperty<string>(ref _prayerID, value); } } string _prayerID;


        /// <summary>
        /// Holds the text for both new and edited comments.
        /// </summary>
        public string EditedComment
        {
            get { return _editedComment; }
            set
            {
                if (string.Equals(_editedComment, value, StringComparison.Ordinal)) { return; }
                SetProperty(ref _editedComment, value);
            }
        }

        string _editedComment;


        public PrayerDisplay PrayerRequest { get { return _prayerRequest; } set { SetProperty<PrayerDisplay>(ref _prayerRequest, value); } } PrayerDisplay _prayerRequest;
        public ObservableRangeCollection<PrayerCommentDisplay> Comments { get { return _comments; } set { SetProperty<ObservableRangeCollection<PrayerCommentDisplay>>(ref _comments, value); } } ObservableRangeCollection<PrayerCommentDisplay> _comments;


        /// <summary>
        /// The prayer's ID from the constructor; it is the parent of new comments and is used to
        /// load and delete the prayer.
        /// </summary>
        string _id;

        #endregion

        #region Constructors

        public PrayerCommentsViewModel(string id)
        {
            _id = id;
            PrayerID = _id;
            EditComment = new Command(async () =>
            {
                if (!IsValidComment()) { return; }
                // The index is taken first so the list row can be updated after the save. The
                // edited object itself is what the repository receives, so its text is changed
                // before the call.
                int idx = Comments.IndexOf(CurrentComment);
                var storedComment = CurrentComment.Comment;
                CurrentComment.Comment = EditedComment;
                // Rebuilt as "By: text"; for example, By "A B" and text "Amen" give "A B: Amen".
                CurrentComment.ByAndComment = CurrentComment.By + ": " + EditedComment;
                IsBusy = true;
                // A failed save keeps the edit open and puts the stored text back in the row.
                try
                {
                    await _repo.UpdateCommentAsync(CurrentComment);
                }
                catch (Exception e)
                {
                    CurrentComment.Comment = storedComment;
                    CurrentComment.ByAndComment = CurrentComment.By + ": " + storedComment;
                    ErrMsg = e.Message;
                    IsBusy = false;
                    return;
                }
                IsBusy = false;
                // Only after a successful save is CurrentComment cleared and the page told the
                // edit finished.
                Comments[idx].ByAndComment = CurrentComment.ByAndComment;
                CurrentComment = null;
                MessagingCenter.Send(this, "EditComment");
            });
        }

        #endregion

        #region Methods

        /// <summary>
        /// IsBusy covers both loads; with comments disabled, Comments keeps its previous value.
        /// </summary>
        public async Task InitializeVM()
        {
            IsBusy = true;
            PrayerRequest = await _repo.GetPrayerRequestAsync(_id);
            if (Settings.HasPrayerComments) { Comments = await _repo.GetCommentsAsync(_id); }
            IsBusy = false;
        }

        /// <summary>
        /// The returned ID goes into a display row inserted at index 0, so the newest comment is
        /// listed first; the editor is then cleared by message. It reads PrayerRequest.MG, so
        /// InitializeVM must have finished.
        /// </summary>
        public async void AddComment()
        {
            if (!IsValidComment()) { return; }
            var comment = new PrayerComment
            {
                ParentID = _id,
                DocType = 121,
                By = Settings.FirstName + " " + Settings.LastName,
                ByImgURL = Settings.ImgURL,
                CG = Settings.ActiveCG,
                MG = Settings.MG,
                PrayerMG = PrayerRequest.MG,
                DateCreated = DateTime.Now,
                Comment = EditedComment
            };

            IsBusy = true;
            var id = await _repo.UpdateCommentAsync(comment);
            IsBusy = false;
            var disp = new PrayerCommentDisplay
            {
                ID = id,
                ParentID = comment.ParentID,
                MG = comment.MG,
                By = comment.By,
                ByImgURL = comment.ByImgURL,
                DateCreated = comment.DateCreated,
                Comment = comment.Comment,
                CanEdit = true,
                ByAndComment = comment.By + ": " + comment.Comment
            };

            Comments.Insert(0, disp);
            MessagingCenter.Send(this, "ClearCommentEditor");
        }

        public async Task DeleteComment()
        {
            IsBusy = true;
            // The comment leaves the list only once the server has deleted it.
            try
            {
                // CurrentComment must be set; its ID picks what is deleted.
                await _repo.DeleteCommentAsync(CurrentComment.ID);
            }
            catch (Exception e)
            {
                ErrMsg = e.Message;
                IsBusy = false;
                return;
            }
            Comments.Remove(CurrentComment);
            CurrentComment = null;
            IsBusy = false;
        }

        public async Task DeletePrayer()
        {
            IsBusy = true;
            // A failed delete is kept in ErrMsg, so the page knows the prayer is still there.
            ErrMsg = "";
            try
            {
                await _repo.DeletePrayerRequestAsync(_id);
            }
            catch (Exception e)
            {
                ErrMsg = e.Message;
            }
            IsBusy = false;
        }

        /// <summary>
        /// Checks run in order and the first failure wins: a muted user gets MutedMsg even with
        /// empty text, empty text fails silently, and banned text sends ProfanityFound.
        /// </summary>
        private bool IsValidComment()
        {
            if(Settings.IsMuted) { MessagingCenter.Send(this, "MutedMsg"); return false; }
            if (string.IsNullOrEmpty(EditedComment)) { return false; }
            if (_bannedTextRepo.HasBannedText(EditedComment)) { MessagingCenter.Send(this, "ProfanityFound"); return false; }
            return true;
        }
        #endregion
    }
}
