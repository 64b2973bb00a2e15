/*
 * Shows a sermon's notes as a generated HTML page inside a web view and sends edits back to the
 * view model. The constructor creates a NotesViewModel and routes the web view's save callback to
 * SaveChangedFragment, which writes a fragment's new text through the view model. On first
 * appearance, LoadNotes fetches the sermon and turns each note fragment into static text, a
 * fill-in-the-blank input or an editable note box. MessagingCenter subscriptions for highlight
 * removal, back navigation and PDF sharing are added in OnAppearing and removed in OnDisappearing,
 * which also saves modified notes.
 */
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using CalvaNo.Helpers;
using CalvaNo.Models;
using CalvaNo.Services;
using CalvaNo.Services.Interfaces;
using CalvaNo.Views;
using CalvaNo.ViewModels;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using PlatformConfig = Xamarin.Forms.PlatformConfiguration;

namespace CalvaNo.Views
{
    public partial class Notes : ContentPage
    {
        /// <summary>
        /// View model behind both the bindings and the web view; only the two-argument constructor
        /// sets it.
        /// </summary>
        private NotesViewModel _vm;
        private int _sermonID;
        private bool _isNewSermon;

        public Notes()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stores the sermon to show and whether it is new; loading waits for OnAppearing. The web
        /// view uses the view model's back command, and text it reports for saving goes to
        /// SaveChangedFragment.
        /// </summary>
        public Notes(int sermonID, bool isNewSermon)
        {
            _sermonID = sermonID;
            _isNewSermon = isNewSermon;
            InitializeComponent();

            BindingContext = _vm = new NotesViewModel();
            PlatformConfig.iOSSpecific.Page.SetUseSafeArea(this.On<PlatformConfig.iOS>(), true);
            PlatformConfig.AndroidSpecific.Application.UseWindowSoftInputModeAdjust(
                Application.Current.On<PlatformConfig.Android>(),
                PlatformConfig.AndroidSpecific.WindowSoftInputModeAdjust.Resize);
            NavigationPage.SetHasNavigationBar(this, false);

            webView.BackCommand = _vm.BackCommand;
            webView.RegisterSaveAction((data) =>
            {
                SaveChangedFragment(data);
            });
        }

        /// <summary>
        /// Builds the whole page as one HTML string once the view model has fetched the sermon.
        /// Colours are read from application resources on each build, and fonts are referenced by
        /// file name. The page loads zalvitiaMobileEditor.js, whose functions the generated event
        /// handlers call.
        /// </summary>
        private async void LoadNotes(int sermonID, bool isNewSermon)
        {
            _vm.IsBusy = true;

            await _vm.GetNotesAsync(sermonID, isNewSermon);

            string webViewBackgroundColor = Application.Current.Resources["webViewBackgroundColor"].ToString();
            string webViewTextColor = Application.Current.Resources["webViewTextColor"].ToString();
            string webViewPageColor = Application.Current.Resources["webViewPageColor"].ToString();
            string webViewNoteBorderColor = Application.Current.Resources["webViewNoteBorderColor"].ToString();

            StringBuilder webViewContent = new StringBuilder(1024);
            webViewContent.Append("<html><head>");
            if (Device.RuntimePlatform == "iOS")
            {
                webViewContent.Append("<meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1' />");
            }
            webViewContent.Append(@"<style type=""text/css"">");
            // Load local fonts into the HTML/WebView
            webViewContent.Append("@font-face { font-family: LatoBlack; src: url('Lato-Black.ttf');}");
            webViewContent.Append("@font-face { font-family: LatoBold; src: url('Lato-Bold.ttf');}");
            webViewContent.Append("@font-face { font-family: LatoBoldItalic; src: url('Lato-BoldItalic.ttf');}");
            webViewContent.Append("@font-face { font-family: LatoItalic; src: url('Lato-Italic.ttf');}");
            webViewContent.Append("@font-face { font-family: LatoLight; src: url('Lato-Light.ttf');}");
            webViewContent.Append("@font-face { font-family: LatoLightItalic; src: url('Lato-LightItalic.ttf');}");
            webViewContent.Append("@font-face { font-family: LatoRegular; src: url('Lato-Regular.ttf');}");
            webViewContent.Append("@font-face { font-family: FontAwesome; src: url('FontAwesome.ttf');}");
            webViewContent.Append("@font-face { font-family: FontAwesomeSolid; src: url('fa-solid-900.ttf');}");
            webViewContent.Append(".fillInBlank { ");
            webViewContent.Append(" font-size: 16px;");
            webViewContent.Append(" padding: 0px 5px;");
            webViewContent.Append(" margin: 0px;");
            webViewContent.Append(" border: none;");
            webViewContent.Append(" border-bottom: solid 1px;");
            webViewContent.Append(" border-radius: 0px;");
            webViewContent.Append(" outline: none;");
            webViewContent.Append("}");
            webViewContent.Append(".note { ");
            webViewContent.Append(" font-family: LatoRegular;");
            webViewContent.Append(" color: " + webViewTextColor + ";");
            webViewContent.Append(" background-color: " + webViewBackgroundColor + ";");
            webViewContent.Append(" margin: 10px 0px 0px 0px;");
            webViewContent.Append(" padding: 10px;");
            webViewContent.Append(" border: solid 1px " + webViewNoteBorderColor + ";");
            webViewContent.Append(" border-radius: 10px;");
            webViewContent.Append(" -webkit-box-shadow: 3px 3px 8px -3px rgba(0,0,0,0.55);");
            webViewContent.Append(" box-shadow: 3px 3px 8px -3px rgba(0,0,0,0.55);");
            webViewContent.Append(" outline: none;");
            webViewContent.Append("}");
            webViewContent.Append("body { background-color: " + webViewPageColor + "; }");
            webViewContent.Append("</style>");
            webViewContent.Append(@"<script type=""text/javascript"" src = ""zalvitiaMobileEditor.js""></script>");

            webViewContent.Append(@"</head><body>");

            webViewContent.Append(@"<input id=""fragID"" type=""hidden""/>"); // noteFragmentID

            // Insert the sermon header
            webViewContent.Append(@"<div style=""margin: 10px 0px 0px 0px; font-size: 18px; text-align: center; font-family: LatoBlack; "">");
            // Title, subtitle and church are HTML-encoded before insertion. The date is parsed
            // with the invariant culture and shown as two-digit month/day/year.
            webViewContent.Append(@"<span style=""color: " + webViewTextColor + @""">" + WebUtility.HtmlEncode(_vm.Sermon.Title) + @"</span>");
            webViewContent.Append(@"</div>");
            webViewContent.Append(@"<div style=""text-align: center; font-family: LatoItalic;"">");
            webViewContent.Append(@"<span style=""color: " + webViewTextColor + @""">" + WebUtility.HtmlEncode(_vm.Sermon.SubTitle) + @"</span>");
            webViewContent.Append(@"</div>");
            webViewContent.Append(@"<div style=""text-align: center; font-family: LatoItalic;"">");
            webViewContent.Append(@"<span style=""color: " + webViewTextColor + @""">" + Convert.ToDateTime(_vm.Sermon.DateGiven, System.Globalization.CultureInfo.InvariantCulture).ToString("MM/dd/yy") + @" - " + WebUtility.HtmlEncode(_vm.Sermon.Church) + @"</span>");
            webViewContent.Append(@"</div>");
            webViewContent.Append(@"<br/>");

            // prevNoteOrder starts at the first fragment's NoteOrder, so the first text fragment
            // gets no leading blank lines. It is updated after every fragment, C and L ones
            // included.
            int fragCount = _vm.Sermon.NoteFragments.Count;
            int prevNoteOrder = fragCount > 0 ? _vm.Sermon.NoteFragments[0].NoteOrder : 0;
            for (int i = 0; i < fragCount; i++)
            {
                NoteFragment frag = _vm.Sermon.NoteFragments[i];

                switch (frag.FragType)
                {
                    // C fragments become editable note boxes whose element id is the fragment ID,
                    // and key-up and input events pass that id and the inner HTML to the editor
                    // script. Their text is inserted as HTML without encoding, and empty text
                    // becomes a div holding a single line break.
                    case "C":
                        webViewContent.Append(@"<div id=""" + frag.ID + @""" contentEditable=""True"" class=""note"" ");
                        webViewContent.Append(@"onKeyup=""zalvitiaMobileEditor.getKey(event,this.id,this.innerHTML)"" ");
                        webViewContent.Append(@"onInput=""zalvitiaMobileEditor.saveContent(this.id,this.innerHTML,true)"">");
                        webViewContent.Append((frag.Text == null || frag.Text.Length == 0 ? @"<div><br/></div>" : frag.Text) + "</div>");
                        break;
                    // L fragments add two line breaks.
                    case "L":
                        webViewContent.Append(@"<br/><br/>");
                        break;
                    default:
                        // For all other fragment types, a NoteOrder that differs from the previous
                        // fragment's starts a new block with two line breaks, so consecutive
                        // fragments sharing a NoteOrder stay together inline.
                        if (frag.NoteOrder != prevNoteOrder)
                        {
                            webViewContent.Append(@"<br/><br/>");
                        }

                        // A non-empty FontColor is encoded and used; a null or empty one falls
                        // back to the resource text colour.
                        var fontColor = frag.FontColor?.Length > 0 ? @" color: " + WebUtility.HtmlEncode(frag.FontColor) + ";" : @" color: " + webViewTextColor + ";";
                        var fontFamily = GetFontFamily(frag.FontStyle);
                        // HasData 0 gives plain encoded text, and any other value gives a
                        // fill-in-the-blank input.
                        if (frag.HasData == 0)
                        {
                            webViewContent.Append(@"<span style=""" + fontFamily + @";" + fontColor + @""">" + WebUtility.HtmlEncode(frag.Text) + "</span>");
                        }
                        else // (frag.HasData == 1)
                        {
                            webViewContent.Append(@"<input type=""text"" id=""" + frag.ID + @""" class=""fillInBlank"" ");
                            webViewContent.Append(@"style=""" + fontFamily);
                            webViewContent.Append(@" background-color: " + webViewPageColor + @"; " + fontColor);
                            // Width and maxlength both come from CharCount at ten pixels per
                            // character: CharCount 12 gives a 120px input that accepts 12
                            // characters.
                            webViewContent.Append(@" width: " + frag.CharCount * 10 + @"px;""  ");
                            webViewContent.Append(@"maxlength=""" + frag.CharCount + @""" ");
                            webViewContent.Append(@"value=""" + WebUtility.HtmlEncode(frag.Text) + @""" ");
                            // Input events send the id and the typed value, with false as the
                            // third argument, whereas note boxes pass true.
                            webViewContent.Append(@"onInput=""zalvitiaMobileEditor.saveContent(this.id,this.value,false)"">");
                        }
                        break;
                }

                prevNoteOrder = frag.NoteOrder;
            }
            webViewContent.Append(@"</body></html>");

            HtmlWebViewSource hwvs = new HtmlWebViewSource();
            hwvs.Html = webViewContent.ToString();
            webView.Source = hwvs;

            // The web view is shown only after a 100 ms pause following the source assignment. The
            // busy flag is cleared before the video URL is fetched, so the notes are usable while
            // that request runs.
            await Task.Delay(100);
            webView.IsVisible = true;

            _vm.IsBusy = false;
            await _vm.GetVideoURLAsync(_vm.Sermon);
        }

        /// <summary>
        /// The sermon is loaded only while the view model has none, so coming back to this page
        /// keeps the existing content. The three subscriptions are added on every appearance and
        /// removed in OnDisappearing, which keeps one handler for each.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (_vm.Sermon == null)
            {
                LoadNotes(_sermonID, _isNewSermon);
            }

            // Removal runs only when the user answers Yes, but the format toolbar command runs
            // either way.
            MessagingCenter.Subscribe<NotesViewModel>(this, "ConfirmRemoveHighlighting", async (sender) =>
            {
                bool answer = await DisplayAlert("Attention", "Remove selected highlight?", "Yes", "No");
                if (answer)
                {
                    _vm.RemoveHighlighting.Execute(webView);
                }
                _vm.GetFormatToolBar.Execute(null);
            });

            MessagingCenter.Subscribe<NotesViewModel>(this, "NavigateBack", async (sender) =>
            {
                // A new sermon on iOS returns to the root page, other iOS cases pop one page, and
                // every other platform pops a modal page.
                if (_isNewSermon && Device.RuntimePlatform == "iOS")
                {
                    await Navigation.PopToRootAsync();
                }
                else if (Device.RuntimePlatform == "iOS")
                {
                    await Navigation.PopAsync();
                }
                else // "Android"
                {
                    await Navigation.PopModalAsync();
                }
            });

            MessagingCenter.Subscribe<NotesViewModel>(this, "NotesPDFByteArrayDownloaded", async (sender) =>
            {
                // The file name joins DateGiven, Church and Title with underscores. Splitting on
                // invalid file name characters and rejoining with _ replaces each such character,
                // so a title A/B becomes A_B.
                var pdfName = string.Join("_", (_vm.Sermon.DateGiven + "_" + _vm.Sermon.Church + "_" + _vm.Sermon.Title + ".pdf").Split(Path.GetInvalidFileNameChars()));
                var filePath = Path.Combine(FileSystem.CacheDirectory, pdfName);
                // The PDF bytes are written to the cache directory, replacing any file of the same
                // name, and are then offered through the system share sheet as application/pdf.
                File.WriteAllBytes(filePath, _vm.NotesPDFFile.FileContents);

                await Xamarin.Essentials.Share.RequestAsync(new ShareFileRequest
                {
                    Title = pdfName,
                    File = new ShareFile(filePath, "application/pdf")
                });
            });

        }

        /// <summary>
        /// Saving is started without being awaited. A new sermon on Android replaces the main page
        /// with a fresh MainPage opened on the Messages tab.
        /// </summary>
        protected override void OnDisappearing()
        {
            UpdateNotesAsync();
            //NotesPage returning to MainPage 
            if (_isNewSermon && Device.RuntimePlatform == "Android") 
            {
                var root = new MainPage();
                root.CurrentPage = root.Children[(int)ChurchMenuViewModel.TabIdxEnum.Messages]; //Sermons
                Application.Current.MainPage = new NavigationPage(root);
            }
            MessagingCenter.Unsubscribe<NotesViewModel>(this, "ConfirmRemoveHighlighting");
            MessagingCenter.Unsubscribe<NotesViewModel>(this, "NavigateBack");
            MessagingCenter.Unsubscribe<NotesViewModel>(this, "NotesPDFByteArrayDownloaded");
            base.OnDisappearing();
        }

        /// <summary>
        /// Wraps text in b and i tags for the codes b, i and bi; r and any other code return the
        /// text unchanged.
        /// </summary>
        protected string ApplyFontStyle(string element, string fontStyle)
        {
            switch (fontStyle)
            {
                case "r":
                    break;
                case "b":
                    element = "<b>" + element + "</b>";
                    break;
                case "i":
                    element = "<i>" + element + "</i>";
                    break;
                case "bi":
                    element = "<b><i>" + element + "</i></b>";
                    break;
                default:
                    break;
            }

            return element;
        }

        /// <summary>
        /// Maps the style codes to Lato families, using LatoRegular for r and for unknown codes. It
        /// returns a CSS declaration with a leading space and trailing semicolon, such as
        /// font-family: LatoBold; for b.
        /// </summary>
        protected string GetFontFamily(string fontStyle)
        {
            string fam = string.Empty;
            switch (fontStyle)
            {
                case "r":
                    fam = "LatoRegular";
                    break;
                case "b":
                    fam = "LatoBold";
                    break;
                case "i":
                    fam = "LatoItalic";
                    break;
                case "bi":
                    fam = "LatoBoldItalic";
                    break;
                default:
                    fam = "LatoRegular";
                    break;
            }

            return " font-family: " + fam + ";";
        }

        /// <summary>
        /// Null or empty input gives the viewTextColor resource; any other string is parsed by
        /// Color.FromHex.
        /// </summary>
        protected Color GetHexColor(string hexColor)
        {
            if (!(hexColor?.Length > 0))
            {
                return (Color)Application.Current.Resources["viewTextColor"];
            }

            return Color.FromHex(hexColor);
        }

        /// <summary>
        /// Splits at the first |||, so the text may itself contain |||: the input
        /// 42|||&lt;b&gt;x&lt;/b&gt; gives fragment 42 with text &lt;b&gt;x&lt;/b&gt;. The matching
        /// fragment's Text is replaced in memory and then passed to UpdateFragment.
        /// </summary>
        protected void SaveChangedFragment(string data)
        {
            // data is fragID|||fragText
            int pos = data.IndexOf("|||");
            string id = data.Substring(0, pos);
            string html = data.Substring(pos + 3);
            var note = _vm.Sermon.NoteFragments.Find(x => x.ID == Convert.ToInt32(id));
            note.Text = html;

            _vm.UpdateFragment(note);
        }

        protected void SetFormatToolBarVisible(bool isVisible)
        {
            _vm.UseFormatToolBar = isVisible;
        }

        /// <summary>
        /// Persists only when the sermon is flagged modified (IsModified 1), and sends
        /// ResortSermonMenu only after that save completes.
        /// </summary>
        public async void UpdateNotesAsync()
        {
            if (_vm.Sermon.IsModified == 1)
            {
                await _vm.UpdateNotesAsync(_vm.Sermon);
                MessagingCenter.Send<Notes>(this, "ResortSermonMenu");
            }
        }


    }
}
