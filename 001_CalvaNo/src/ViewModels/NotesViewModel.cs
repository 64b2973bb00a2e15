/*
 * Backs the sermon notes page. It loads a sermon through the notes repository, first copying a new
 * sermon from the server into local storage. Each edited note fragment is saved locally and the
 * sermon is marked modified. Modified notes are pushed to the server before a PDF of them is
 * downloaded for sharing. Formatting commands change no text here; they evaluate script calls in
 * the page's web view, whose editor does the work. Two flags choose which toolbar shows, and their
 * setters raise notices for the heights derived from them. Results reach the page as
 * MessagingCenter messages or through ErrMsg.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

using CalvaNo.Models;
using CalvaNo.Helpers;
using CalvaNo.Services.Interfaces;
using CalvaNo.Services;


namespace CalvaNo.ViewModels
{
    public class NotesViewModel : CancelSaveViewModel
    {
        #region Attributes, Properties, & Commands

        /// <summary>
        /// Created once per instance by the field initializer; every load, save and download in
        /// this class goes through it.
        /// </summary>
        private INotesRepository _repo = new RepositoryLocator().GetService<INotesRepository>();



        /// <summary>
        /// These commands are assigned in the constructor. The formatting ones need the page to
        /// pass a CustomWebView, or a CustomWebHighlightButton for the color picker, as the command
        /// parameter, because they evaluate script on that control.
        /// </summary>
        public ICommand ConfirmRemoveHighlighting { get { return _confirmRemoveHighlighting; } set { SetProperty<ICommand>(ref _confirmRemoveHighlighting, value); } } ICommand _confirmRemoveHighlighting;
        public ICommand GetFormatToolBar { get { return _getFormatToolBar; } set { SetProperty<ICommand>(ref _getFormatToolBar, value); } } ICommand _getFormatToolBar;
        public ICommand GetHighlightToolBar { get { return _getHighlightToolBar; } set { SetProperty<ICommand>(ref _getHighlightToolBar, value); } } ICommand _getHighlightToolBar;
        public ICommand GoToVideoURL { get { return _goToVideoURL; } set { SetProperty<ICommand>(ref _goToVideoURL, value); } } ICommand _goToVideoURL;
        public ICommand RemoveHighlighting { get { return _removeHighlighting; } set { SetProperty<ICommand>(ref _removeHighlighting, value); } } ICommand _removeHighlighting;
        public ICommand ToggleBold { get { return _toggleBold; } set { SetProperty<ICommand>(ref _toggleBold, value); } } ICommand _toggleBold;
        public ICommand ToggleHighlight { get { return _toggleHighlight; } set { SetProperty<ICommand>(ref _toggleHighlight, value); } } ICommand _toggleHighlight;
        public ICommand ToggleHighlightWColorPicker { get { return _toggleHighlightWColorPicker; } set { SetProperty<ICommand>(ref _toggleHighlightWColorPicker, value); } } ICommand _toggleHighlightWColorPicker;   
        public ICommand ToggleItalic { get { return _toggleItalic; } set { SetProperty<ICommand>(ref _toggleItalic, value); } } ICommand _toggleItalic;
        public ICommand ToggleUnderline { get { return _toggleUnderline; } set { SetProperty<ICommand>(ref _toggleUnderline, value); } } ICommand _toggleUnderline;
        public ICommand ShareNotesPDF { get { return _shareNotesPDF; } set { SetProperty<ICommand>(ref _shareNotesPDF, value); } } ICommand _shareNotesPDF;


        /// <summary>
        /// Filled by ShareNotesPDF; NotesPDFByteArrayDownloaded is sent only when its FileContents
        /// is not null.
        /// </summary>
        public FileContentResult NotesPDFFile { get { return _notesPDFFile; } set { SetProperty<FileContentResult>(ref _notesPDFFile, value); } } FileContentResult _notesPDFFile;
        /// <summary>
        /// Set by GetNotesAsync; ShareNotesPDF, UpdateNotesAsync and UpdateFragment all read it, so
        /// it must be loaded before they run.
        /// </summary>
        public Sermon Sermon { get { return _sermon; } set { SetProperty<Sermon>(ref _sermon, value); } } Sermon _sermon;


        /// <summary>
        /// Auto only when Settings allows the web view format toolbar and the format toolbar is
        /// chosen; otherwise 0, through GridLength's implicit conversion from double, collapses the
        /// row.
        /// </summary>
        public GridLength FormatToolBarHeight
        {
            get
            {
                if (Settings.HasWebViewFormatToolbar && _useFormatToolBar) { return GridLength.Auto; }
                return 0;
            }
        }

        bool _useFormatToolBar;


        /// <summary>
        /// Starts as black below and is replaced from Settings in the constructor. The ordinal
        /// compare skips the notice for an identical string, so "#FF0000" and "#ff0000" still count
        /// as a change.
        /// </summary>
        public string HighlightColor
        {
            get { return _highlightColor; }
            set
            {
                if (string.Equals(_highlightColor, value, StringComparison.Ordinal)) { return; }
                _highlightColor = value;
                OnPropertyChanged(nameof(HighlightColor));
            }
        }

        string _highlightColor = "#000000";


        public GridLength HighlightToolBarHeight
        {
            get
            {
                if (Settings.HasWebViewFormatToolbar && _useHighlightToolBar) { return GridLength.Auto; }
                return 0;
            }
        }

        bool _useHighlightToolBar;
        /// <summary>
        /// Uses the same condition as ToolBarHeight, which is why both toolbar setters notify both
        /// properties.
        /// </summary>
        public double ToolBarTopBorderHeight
        {
            get { return Settings.HasWebViewFormatToolbar && (_useFormatToolBar || _useHighlightToolBar) ? 3 : 0; }
        }


        public GridLength ToolBarHeight
        {
            get
            {
                if (Settings.HasWebViewFormatToolbar && (_useFormatToolBar || _useHighlightToolBar))
                { return GridLength.Auto; }
                return 0;
            }
        }


        /// <summary>
        /// These getters have no backing field of their own, so the setter raises notices for all
        /// three heights computed from this flag. An unchanged value returns early and raises none.
        /// </summary>
        public bool UseFormatToolBar
        {
            get { return _useFormatToolBar; }
            set
            {
                if (_useFormatToolBar == value) { return; }
                _useFormatToolBar = value;
                OnPropertyChanged(nameof(FormatToolBarHeight));
                OnPropertyChanged(nameof(ToolBarTopBorderHeight));
                OnPropertyChanged(nameof(ToolBarHeight));
                OnPropertyChanged(nameof(UseFormatToolBar));
            }
        }

        public bool UseHighlightToolBar
        {
            get { return _useHighlightToolBar; }
            set
            {
                if (_useHighlightToolBar == value) { return; }
                _useHighlightToolBar = value;
                OnPropertyChanged(nameof(HighlightToolBarHeight));
                OnPropertyChanged(nameof(ToolBarTopBorderHeight));
                OnPropertyChanged(nameof(ToolBarHeight));
                OnPropertyChanged(nameof(UseHighlightToolBar));
            }
        }

        public string VideoURL
        {
            get { return _videoURL; }
            set
            {
                if (string.Equals(_videoURL, value, StringComparison.Ordinal)) { return; }
                _videoURL = value;
                OnPropertyChanged(nameof(VideoURL));
            }
        }

        string _videoURL;

        #endregion

        #region Constructors

        /// <summary>
        /// HighlightColor is copied from Settings before any command runs, so bindings start from
        /// the saved color.
        /// </summary>
        public NotesViewModel()
        {
            HighlightColor = Settings.HighlightColor;
            BackCommand = new Command(() => MessagingCenter.Send(this, "NavigateBack"));
            ConfirmRemoveHighlighting = new Command(() => MessagingCenter.Send(this, "ConfirmRemoveHighlighting"));
            // Showing one toolbar hides the other; none of these commands leaves both flags true.
            GetFormatToolBar = new Command(() => { UseFormatToolBar = true; UseHighlightToolBar = false; });
            GetHighlightToolBar = new Command<CustomWebView>((webView) =>
            {
                UseFormatToolBar = false;
                UseHighlightToolBar = true;
                // Asks the page's editor script to refocus the element being edited as the
                // highlight toolbar opens.
                webView.Eval("zalvitiaMobileEditor.focusOnCurrentEditedElement()");
            });
            GoToVideoURL = new Command<string>(async (s) => await AppUtilities.OpenHyperLink(s));
            RemoveHighlighting = new Command<CustomWebView>((webView) => { webView.Eval("zalvitiaMobileEditor.removeHighlighting()"); });
            ToggleBold = new Command<CustomWebView>((webView) => { webView.Eval("zalvitiaMobileEditor.setFormatting({ tagName: 'b'})"); });
            // The saved color is lowercased and spliced into the script as a quoted literal, for
            // example bgColor: '#ffff00', and the span is marked as coming from the highlighter.
            ToggleHighlight = new Command<CustomWebView>((webView) => { webView.Eval("zalvitiaMobileEditor.setFormatting({ tagName: 'span', bgColor: '" + Settings.HighlightColor.ToLowerInvariant() + "', fromHighlighter: true })"); });           
            ToggleHighlightWColorPicker = new Command<CustomWebHighlightButton>((btn) => {

                // Color.ToHex gives "#AARRGGBB", and dropping the first three characters removes
                // the hash and alpha: a yellow button "#FFFFFF00" becomes "#FFFF00", then
                // '#ffff00' in the script. The color is saved before use, and the view returns to
                // the format toolbar.
                Settings.HighlightColor = "#" + btn.BackgroundColor.ToHex().Substring(3);
                HighlightColor = Settings.HighlightColor;
                btn.CustomWebView.Eval("zalvitiaMobileEditor.setFormatting({ tagName: 'span', bgColor: '" + Settings.HighlightColor.ToLowerInvariant() + "', fromHighlighter: false })");
                UseFormatToolBar = true;
                UseHighlightToolBar = false;
            });
            ToggleItalic = new Command<CustomWebView>((webView) => { webView.Eval("zalvitiaMobileEditor.setFormatting({ tagName: 'i'})"); });
            ToggleUnderline = new Command<CustomWebView>((webView) => { webView.Eval("zalvitiaMobileEditor.setFormatting({ tagName: 'u'})"); });
            ShareNotesPDF = new Command(async () => 
            {
                // Notes typed on the page are pushed first, so the server's PDF holds them.
                await UpdateNotesAsync(Sermon);
                // Set again here because UpdateNotesAsync clears IsBusy after a push, and never
                // sets it when nothing was modified.
                IsBusy = true;            
                // Needs Sermon to be loaded first; the page is told to share only after the bytes
                // have arrived and IsBusy is cleared. A failed download shares nothing.
                try
                {
                    NotesPDFFile = await _repo.GetRemoteSermonNotesPDFByteArrayAsync(Sermon.ID);
                }
                catch (Exception e)
                {
                    ErrMsg = e.Message;
                    IsBusy = false;
                    return;
                }
                IsBusy = false;            
                // No bytes come offline or when the server refuses.
                if (NotesPDFFile.FileContents != null)
                    MessagingCenter.Send(this, "NotesPDFByteArrayDownloaded");
            });
        }

        #endregion

        #region Methods

        /// <summary>
        /// For a new sermon, the remote copy is added locally first. Sermon is then always assigned
        /// from the local read, never from the remote object.
        /// </summary>
        public async Task GetNotesAsync(int sermonID, bool isNewSermon)
        {
            if (isNewSermon)
            {
                var rem = await _repo.GetRemoteSermonAsync(sermonID);
                await _repo.AddLocalSermonAsync(rem);
            }

            Sermon = await _repo.GetLocalSermonAsync(sermonID);
        }

        public async Task GetVideoURLAsync(Sermon sermon)
        {
            VideoURL = await _repo.GetSermonVideoURLAsync(sermon);
        }

        /// <summary>
        /// Does nothing unless the loaded Sermon is flagged 1. The sermon passed in is what gets
        /// sent, and the seconds-since-epoch value the server returns becomes the local sync time.
        /// Errors go to ErrMsg and are not rethrown, so ShareNotesPDF still goes on to download.
        /// </summary>
        public async Task UpdateNotesAsync(Sermon sermon)
        {
            if (Sermon.IsModified == 1)
            {
                IsBusy = true;
                // The flag is cleared only after both the remote update and the local sync record
                // succeed, so a failed push (offline it returns 0, or it throws) leaves it set for a
                // retry.
                try
                {
                    var secondsSinceEpoch = await _repo.UpdateRemoteSermonNotesAsync(sermon);
                    if (secondsSinceEpoch > 0)
                    {
                        await _repo.UpdateLocalSermonNotesSyncedAsync(sermon.ID, secondsSinceEpoch);
                        Sermon.IsModified = 0;
                    }
                }
                catch (Exception e)
                {
                    ErrMsg = e.Message;
                }
                IsBusy = false;
            }
        }

        /// <summary>
        /// Saves one fragment locally, then sets the in-memory and stored modified flags so the
        /// next UpdateNotesAsync pushes the notes; nothing is sent to the server here.
        /// </summary>
        public async void UpdateFragment(NoteFragment data)
        {
            await _repo.UpdateLocalNoteAsync(data);
            Sermon.IsModified = 1;
            await _repo.UpdateLocalSermonNotesModifiedAsync(Sermon.ID);
        }

        #endregion
    }
}
