/*
 * Loads one announcement and, when settings allow comments, its comment list, then lets the user
 * add, edit and delete comments. EditedComment holds the text for both adding and editing.
 * CurrentComment is the row the view picked for edit or delete, and each successful edit or delete
 * clears it. Adding and editing both pass IsValidComment first, which reports problems to views
 * through MessagingCenter messages. InitializeVM must run first, since adding reads
 * Announcement.MG and both adding and editing write into Comments.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;


using Xamarin.Forms;

using CalvaNo.Models;
using CalvaNo.Helpers;
using CalvaNo.Services;
using CalvaNo.Services.Interfaces;

namespace CalvaNo.ViewModels
{
    public class AnnouncementDetailsViewModel : BaseViewModel
    {
        #region Fields, Properties, and Constructors
        //********************** Commands *************************************
        ICommand editCommand;
        /// <summary>
        /// Bound command that writes EditedComment into CurrentComment and saves it, so the view
        /// must set both before running it.
        /// </summary>
        public ICommand EditComment
        {
            get { return editCommand; }
            set
            {
                if (Equals(editCommand, value))
                    return;

                editCommand = value;
                OnPropertyChanged("EditComment");
            }
        }
        //************************* Properties **********************************
        //The comment being operated on when the ... is pressed on the comment line
        AnnouncementCommentDisplay currentComment;
        /// <summary>
        /// The edit and delete paths leave this set when the repository call fails, so the user can
        /// retry on the same row.
        /// </summary>
        public AnnouncementCommentDisplay CurrentComment
        {
            get { return currentComment; }
            set
            {
                if (Equals(currentComment, value))
                    return;

                currentComment = value;
                OnPropertyChanged("CurrentComment");
            }
        }
        //The unique id for the displayed announcement
        string announcementID;
        /// <summary>
        /// Holds the same id the constructor stores in _id. The ordinal comparison means only an
        /// exact character difference raises a change notice.
        /// </summary>
        public string AnnouncementID
        {
            get { return announcementID; }
            set
            {
                if (String.Equals(announcementID, value, StringComparison.Ordinal))
                {
                    return;
                }
                announcementID = value;
                OnPropertyChanged("AnnouncementID");
            }
        }
        //Can be set by clicking edit from the page action sheet or the editor edit button next to a comment
        string _editedComment;
        /// <summary>
        /// The ordinal check returns early on equal text; otherwise SetProperty stores the value
        /// and raises the notice.
        /// </summary>
        public string EditedComment
        {
            get { return _editedComment; }
            set
            {
                if (String.Equals(_editedComment, value, StringComparison.Ordinal))
                    return;

                SetProperty(ref _editedComment, value);
            }
        }
        //Used to display the announcement on the xaml
        Announcement announcement;
        public Announcement Announcement
        {
            get { return announcement; }
            set
            {
                if (Equals(announcement, value))
                    return;

                announcement = value;
                OnPropertyChanged("Announcement");
            }
        }
        //Displays the announcement's comment collection
        ObservableRangeCollection<AnnouncementCommentDisplay> comments;
        public ObservableRangeCollection<AnnouncementCommentDisplay> Comments
        {
            get { return comments; }
            set
            {
                if (Equals(comments, value))
                    return;
                comments = value;
                OnPropertyChanged("Comments");
            }
        }
        //***************** Fields *****************************************
        string _id;
        /// <summary>
        /// Each repository is resolved once, when this view model is created, and shared by all its
        /// methods.
        /// </summary>
        IAnnouncementsRepository _repo = new RepositoryLocator().GetService<IAnnouncementsRepository>();
        IAnnouncementCommentsRepository _commentsRepo = new RepositoryLocator().GetService<IAnnouncementCommentsRepository>();
        IBannedTextRepository _bannedTextRepo = new RepositoryLocator().GetService<IBannedTextRepository>();

        //*********************** Constructor *********************************
        public AnnouncementDetailsViewModel(string id)
        {
            _id = id;  //The unique ID for the announcement being displayed
            AnnouncementID = _id;
            #region Sets Commands
            // Validation failures return before anything changes. The row index and the old text
            // are captured first: the index lets the same row be replaced after the save, and the
            // old text lets a failed save restore both Comment and ByAndComment.
            EditComment = new Command(async () =>
            {
                if (!IsValidComment())
                    return;
                var index = Comments.IndexOf(CurrentComment);
                var storedComment = CurrentComment.Comment;
                CurrentComment.Comment = EditedComment;
                // ByAndComment is the display line "By: text"; for By "Host" and text "Thanks" it
                // becomes "Host: Thanks".
                CurrentComment.ByAndComment = CurrentComment.By + ": " + EditedComment;
                IsBusy = true;
                // A failed save keeps the edit open and puts the stored text back in the comment.
                try
                {
                    await _commentsRepo.UpdateAsync(CurrentComment);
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
                // The display item does not notify, so the row is replaced to show the edited text.
                Comments[index] = CurrentComment;
                // After a successful save the edit target is cleared and views are told through
                // the EditComment message.
                CurrentComment = null;
                MessagingCenter.Send(this, "EditComment");
            });
            #endregion
        }

        /// <summary>
        /// IsBusy covers both loads. When comments are turned off in settings, Comments is not
        /// assigned and keeps its previous value, null on a first load.
        /// </summary>
        public async Task InitializeVM()
        {
            IsBusy = true;
                
            //Population collections and objects from the DB
            Announcement = await _repo.GetAsync(_id);
            if (Settings.HasAnnouncementComments)
                Comments = await _commentsRepo.GetAllAsync(_id);

        IsBusy = false;
    }

    //Add a comment to the announcement
    public async void AddComment()
    {
        // This method is async void, so callers cannot await it. When validation fails, the editor
        // text is kept.
        if (!IsValidComment())
            return;

        // AdminMG is copied from the loaded Announcement, so InitializeVM must have finished
        // before this runs.
        var comment = new AnnouncementComment 
        {
            AnnouncementID = _id,
            DocType = 41,
            By = Settings.FirstName + " " + Settings.LastName,
            ByImgNm = Settings.ImgName,
            CG = Settings.ActiveCG,
            MG = Settings.MG,
            AdminMG = Announcement.MG,
            DateCreated = DateTime.Now,
            Comment = EditedComment
        };
        IsBusy = true;
        // The returned string becomes the display row's ID, which DeleteComment later passes to
        // the repository.
        var commentID = await _commentsRepo.UpdateAsync(comment);  //returns unique since different for each doc
        IsBusy = false;

        // Both edit flags are set true for a comment the current user has just added.
        var displayComment = new AnnouncementCommentDisplay
        {
            ID = commentID,
            AnnouncementID = comment.AnnouncementID,
            MG = comment.MG,
            By = comment.By,
            ByImgNm = comment.ByImgNm,
            DateCreated = comment.DateCreated,
            Comment = comment.Comment,
            CanEdit = true,
            CanDelete = true,
            ByAndComment = comment.By + ": " + comment.Comment
        };
        // Inserting at index 0 puts the newest comment at the top, and the message then lets the
        // view empty its editor.
        Comments.Insert(0, displayComment);
        MessagingCenter.Send(this, "ClearCommentEditor");  
    }

    //Delete a comment from the announcement
    public async Task DeleteComment()
    {
        IsBusy = true;
        // The row is removed only once the store delete has succeeded.
        try
        {
            // If the delete throws, ErrMsg is set and both the row and CurrentComment stay as they
            // were.
            await _commentsRepo.DeleteAsync(CurrentComment.ID);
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

    /// <summary>
    /// The checks run in this order. A muted user gets MutedMsg even for empty text, empty text
    /// fails silently with no message, and banned text sends ProfanityFound.
    /// </summary>
    private bool IsValidComment()
    {
        if (Settings.IsMuted)
        {
            MessagingCenter.Send(this, "MutedMsg");
            return false;
        }
        if (String.IsNullOrEmpty(EditedComment))
            return false;
        //**************************** Profanity Check ****************************
        if (_bannedTextRepo.HasBannedText(EditedComment))
        {
            MessagingCenter.Send(this, "ProfanityFound");
            return false;
        }
        return true;
    }
    #endregion
}
}
