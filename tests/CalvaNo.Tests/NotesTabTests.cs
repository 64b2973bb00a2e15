using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CalvaNo.Helpers;
using CalvaNo.Host;
using CalvaNo.Models;
using SermonsMenu = CalvaNo.Views.SermonsMenu;
using CalvaNo.Stubs;
using CalvaNo.ViewModels;
using CalvaNo.Views;
using Xamarin.Forms;
using Xunit;

namespace CalvaNo.Tests
{
    public class NotesTabTests : PhoneTest
    {
        [Fact]
        public async Task NotesTabPullsPushesSortsAndDeletes()
        {
            await StartSignedIn();
            // sign-in already pulled Mary's notes for 101; the server now also holds notes for 102
            lock (Store) Store.SermonNotes.Add(NotesDoc(102, "Living Generously", "5/19/24", 1716000000, "Giving", "gratitude"));
            // Changing a fragment and flagging sermon 101 as modified gives the tab's load a
            // pending local edit to push.
            await Sql("UPDATE NoteFragments SET Text = ? WHERE SermonID = ? AND NoteOrder = ? AND FragmentIdx = ?", "steady", 101, 1, 2);
            await Sql("UPDATE Sermons SET IsModified = 1 WHERE ID = ?", 101);

            var menu = await OpenNotesTab();

            // pulled: 102 with its fragments and tags
            Assert.Equal("Living Generously", (await Local<SQLiteSermon>()).Single(s => s.ID == 102).Title);
            // HasData 1 marks the answer fragment; its text is the answer argument given to
            // NotesDoc.
            Assert.Equal("gratitude", (await Local<NoteFragment>()).Single(f => f.SermonID == 102 && f.HasData == 1).Text);
            Assert.Contains((await Local<SermonTag>()), t => t.SermonID == 102 && t.Tag == "Giving");
            // pushed: 101 with the server's timestamp, stored as synced
            Server.SermonNotesDoc doc101;
            lock (Store) doc101 = Store.SermonNotes.Single(d => d.SermonID == 101);
            Assert.Equal("steady", doc101.NoteFragments.Single(f => f.NoteOrder == 1 && f.FragmentIdx == 2).Text);
            var local101 = (await Local<SQLiteSermon>()).Single(s => s.ID == 101);
            // A successful push clears IsModified and copies the server's timestamp into the local
            // row.
            Assert.Equal((0, doc101.UnixTimeStamp), (local101.IsModified, local101.UnixTimeStamp));
            // sorted by date modified: 101 was just saved
            Assert.Equal(new[] { "Rooted in Hope", "Living Generously" }, Titles(menu));

            // Under en-GB, 5/19/24 cannot be read day-first because there is no month 19. The test
            // expects the sort date still shown as 05/19/24, month first, so the date handling
            // must not depend on the phone's culture.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-GB");   // a phone that puts the day first
            // The test expects this tap to lead to a choice answered with "Sort by date given",
            // stored as sort code 2.
            HeadlessPlatform.AnswerActionSheet = a => "Sort by date given";
            TestPhone.Tap(menu, "\uf0b0");
            await Until(() => Titles(menu).First() == "Living Generously");
            Assert.Equal(2, Settings.SermonsSortCode);
            Assert.Equal("05/19/24", ((SermonsMenuViewModel)menu.BindingContext).SermonsMenu.MenuItems[0].SortDate);

            // After the date sort the first cell is sermon 102. Its Delete action must remove the
            // local sermon, its fragments and the server document.
            var cell = ((ITemplatedItemsView<Cell>)menu.FindByName<ListView>("SermonsMenuListView")).TemplatedItems[0];
            ((IMenuItemController)cell.ContextActions.Single(m => m.Text == "Delete")).Activate();
            await Until(() => Titles(menu).SequenceEqual(new[] { "Rooted in Hope" }));
            Assert.DoesNotContain(await Local<SQLiteSermon>(), s => s.ID == 102);
            Assert.DoesNotContain(await Local<NoteFragment>(), f => f.SermonID == 102);
            lock (Store) Assert.DoesNotContain(Store.SermonNotes, d => d.SermonID == 102);
        }

        [Fact]
        public async Task WithNoSermonsTheEmptyMessageShows()
        {
            // Cleared before sign-in, so neither the sign-in nor the tab finds any sermon.
            lock (Store) Store.SermonNotes.Clear();
            await StartSignedIn();

            var menu = await OpenNotesTab();

            await Until(() => Screen.Texts(menu).Contains("You have not taken notes on any sermons..."));
            // The search icon is hidden when there is nothing to search.
            Assert.False(menu.FindByName<View>("searchIcon").IsVisible);
        }

        [Fact]
        public async Task NewSermonsListsTheChurchsOthersAndTappingOneStartsNotes()
        {
            await StartSignedIn();
            var menu = await OpenNotesTab();

            TestPhone.Tap(menu, "\uf067");
            // The new-sermons list is ready once its view model has a menu. The expected titles
            // are church sermons without notes yet, so 101 is not among them.
            await Until(() => Top is NewSermonsMenu p && ((SermonsMenuViewModel)p.BindingContext).SermonsMenu != null);
            var page = (NewSermonsMenu)Top;
            Assert.Equal(new[] { "Faith That Works", "Living Generously" }, Titles(page));

            page.FindByName<ListView>("SermonsMenuListView").SelectedItem = ((SermonsMenuViewModel)page.BindingContext).SermonsMenu.MenuItems[0];
            // A non-empty VideoURL shows the notes page has finished loading the chosen sermon
            // 103.
            await Until(() => Top is Notes n && ((NotesViewModel)n.BindingContext).VideoURL?.Length > 0);
            var notes = (Notes)Top;
            Assert.Equal("Faith That Works", ((NotesViewModel)notes.BindingContext).Sermon.Title);
            // Starting notes stores the sermon's fragments and tags locally, here seven fragments
            // and two tags.
            Assert.Equal(7, (await Local<NoteFragment>()).Count(f => f.SermonID == 103));
            Assert.Equal(new[] { "Faith", "James" }, (await Local<SermonTag>()).Where(t => t.SermonID == 103).Select(t => t.Tag));
            Assert.True(notes.FindByName<View>("videoIcon").IsVisible);
            TestPhone.Tap(notes, "\uf03d");
            await Until(() => StandIn.DeviceCalls.Contains("browser: https://video.example/sermons/faith-that-works?t=0&q=hd"));

            // its notes are not on the server yet: the share hands the sermon itself
            TestPhone.Tap(notes, "\uf1e0");
            // The file name is the date given with slashes turned into underscores, then the
            // church and the title; for example 5/19/24 becomes 5_19_24.
            var path = Path.Combine(StandIn.DataFolder, "cache", "5_19_24_Grace Hill Fellowship_Faith That Works.pdf");
            await Until(() => StandIn.DeviceCalls.Any(c => c.StartsWith("share: 5_19_24_Grace Hill Fellowship_Faith That Works.pdf")));
            // Latin1 maps every byte to one character, so the PDF's bytes can be searched for
            // plain text without decoding errors.
            var text = Encoding.Latin1.GetString(File.ReadAllBytes(path));
            foreach (var s in new[] { "Faith That Works", "Faith without", "is dead." })
                Assert.Contains(s, text);
        }

        [Fact]
        public async Task NewSermonsOfflineShowsTheOfflineMessage()
        {
            await StartSignedIn();
            var menu = await OpenNotesTab();
            // Connectivity is off before the tap, so loading the list of new sermons sees no
            // network.
            Plugin.Connectivity.CrossConnectivity.Current.IsConnected = false;

            TestPhone.Tap(menu, "\uf067");
            await Until(() => Top is NewSermonsMenu p && !((SermonsMenuViewModel)p.BindingContext).IsBusy);

            Assert.Contains("Network connection not available...", Screen.Texts(Top));
            Assert.Empty(Titles(Top));
        }

        [Fact]
        public async Task SearchMatchesTitleSubtitleOrTag()
        {
            lock (Store) Store.SermonNotes.Add(NotesDoc(102, "Living Generously", "5/12/24", 1716000000, "Giving", ""));
            await StartSignedIn();
            var menu = await OpenNotesTab();

            TestPhone.Tap(menu, "\uf002");
            await Until(() => Top is SearchSermons);
            var entry = TestPhone.Descendants(Top).OfType<Entry>().Single();

            // Each assertion follows straight after setting Text, so the filter runs
            // synchronously. 15:4 matches 101's subtitle, lower-case hope matches a title
            // regardless of case, and Giving matches only 102's tag.
            entry.Text = "Giving";
            Assert.Equal(new[] { "Living Generously" }, Titles(Top));
            entry.Text = "15:4";
            Assert.Equal(new[] { "Rooted in Hope" }, Titles(Top));
            entry.Text = "hope";
            Assert.Equal(new[] { "Rooted in Hope" }, Titles(Top));
            entry.Text = "Exodus";
            Assert.Empty(Titles(Top));
        }

        [Fact]
        public async Task TakingNotesSavesLocallyAndSyncsOnLeaving()
        {
            lock (Store) Store.SermonNotes.Add(NotesDoc(102, "Living Generously", "5/12/24", 1716000000, "Giving", ""));
            await StartSignedIn();
            var menu = await OpenNotesTab();
            Assert.Equal(new[] { "Living Generously", "Rooted in Hope" }, Titles(menu));
            var notes = await OpenNotes(menu, 101);
            var vm = (NotesViewModel)notes.BindingContext;
            var webView = notes.FindByName<CustomWebView>("webView");

            Assert.Contains(notes, App.MainPage.Navigation.ModalStack);
            var html = ((HtmlWebViewSource)webView.Source).Html;
            foreach (var s in new[] { "Rooted in Hope", "Romans 15:4-13", "05/05/24 - Grace Hill Fellowship", "Hope is an", "class=\"fillInBlank\"", "value=\"anchor\"", "class=\"note\"", "Hope holds when <b>storms</b> come." })
                Assert.Contains(s, html);
            Assert.False(notes.FindByName<View>("videoIcon").IsVisible);

            var blank = vm.Sermon.NoteFragments.Single(f => f.NoteOrder == 3 && f.FragmentIdx == 2);
            // The same id|||text payload the editor script sends through the bridge; the
            // fragment's ID comes from the loaded sermon.
            webView.InvokeSaveAction(blank.ID + "|||author");
            // The predicate blocks on the query with Result, because Until takes a synchronous
            // condition.
            await Until(() => Local<SQLiteSermon>().Result.Single(s => s.ID == 101).IsModified == 1);
            Assert.Equal("author", (await Local<NoteFragment>()).Single(f => f.ID == blank.ID).Text);

            // format toolbar, colour choice (closes the format bar), colour picked (back to the format bar), remove highlight (asks)
            bool[] Bars() => new[] { notes.FindByName<View>("formatToolBar").IsVisible, notes.FindByName<View>("highlightToolBar").IsVisible };
            TestPhone.Tap(notes, "\uf031");
            Assert.Equal(new[] { true, false }, Bars());
            vm.GetHighlightToolBar.Execute(webView);
            Assert.Equal(new[] { false, true }, Bars());
            notes.FindByName<Button>("greenHighlight").SendClicked();
            Assert.Equal("#00FF00", Settings.HighlightColor);
            Assert.Equal(new[] { true, false }, Bars());
            vm.GetHighlightToolBar.Execute(webView);
            // Removing highlighting raises a confirmation dialog, which the headless platform
            // records in Dialogs.
            vm.ConfirmRemoveHighlighting.Execute(null);
            await Until(() => Bars()[0] && !Bars()[1]);
            Assert.Contains(HeadlessPlatform.Dialogs, d => d.StartsWith("Attention: Remove selected highlight?"));

            // left offline: the sermon stays modified; the next online load of the tab pushes it
            Plugin.Connectivity.CrossConnectivity.Current.IsConnected = false;
            TestPhone.Tap(notes, "\uf060");
            await Until(() => Top is SermonsMenu && !((SermonsMenuViewModel)menu.BindingContext).IsBusy);
            Assert.Equal(1, (await Local<SQLiteSermon>()).Single(s => s.ID == 101).IsModified);
            Plugin.Connectivity.CrossConnectivity.Current.IsConnected = true;
            ((TabbedPage)App.MainPage).CurrentPage = ((TabbedPage)App.MainPage).Children[0];
            await OpenNotesTab();
            // The reload pushes the offline edit, clears IsModified, and lists 101 first.
            await Until(() => Local<SQLiteSermon>().Result.Single(s => s.ID == 101).IsModified == 0 && Titles(menu)[0] == "Rooted in Hope");
            Server.SermonNotesDoc doc;
            lock (Store) doc = Store.SermonNotes.Single(d => d.SermonID == 101);
            Assert.Equal("author", doc.NoteFragments.Single(f => f.NoteOrder == 3 && f.FragmentIdx == 2).Text);
            Assert.Equal(doc.UnixTimeStamp, (await Local<SQLiteSermon>()).Single(s => s.ID == 101).UnixTimeStamp);
        }

        [Fact]
        public async Task ShareNotesAsPdf()
        {
            await StartSignedIn();
            var menu = await OpenNotesTab();
            var notes = await OpenNotes(menu, 101);
            var vm = (NotesViewModel)notes.BindingContext;
            // a blank and a note typed, then shared without leaving the page
            var webView = notes.FindByName<CustomWebView>("webView");
            webView.InvokeSaveAction(vm.Sermon.NoteFragments.Single(f => f.NoteOrder == 1 && f.FragmentIdx == 2).ID + "|||tether");
            webView.InvokeSaveAction(vm.Sermon.NoteFragments.Single(f => f.NoteOrder == 3 && f.FragmentIdx == 4).ID + "|||Pray daily");
            await Until(() => vm.Sermon.IsModified == 1);

            // an unreachable server: nothing is shared and the notes stay modified
            var idle = 0;
            vm.PropertyChanged += (s, e) => { if (e.PropertyName == "IsBusy" && !vm.IsBusy) idle++; };
            StandIn.DeviceCalls.Clear();
            Settings.BaseURL = "http://127.0.0.1:9";
            TestPhone.Tap(notes, "\uf1e0");
            // The test expects the share attempt against the unreachable server to drop IsBusy to
            // false twice before it gives up.
            await Until(() => idle == 2);
            Assert.Equal(1, vm.Sermon.IsModified);
            Assert.DoesNotContain(StandIn.DeviceCalls, c => c.StartsWith("share: "));
            Settings.BaseURL = Url;

            TestPhone.Tap(notes, "\uf1e0");

            var path = Path.Combine(StandIn.DataFolder, "cache", "5_5_24_Grace Hill Fellowship_Rooted in Hope.pdf");
            // The recorded share call carries the file name, its full cache path and the PDF MIME
            // type.
            await Until(() => StandIn.DeviceCalls.Contains("share: 5_5_24_Grace Hill Fellowship_Rooted in Hope.pdf " + path + " (application/pdf)"));
            var text = Encoding.Latin1.GetString(File.ReadAllBytes(path));
            // The PDF holds both the sermon text and the two typed answers, tether and Pray daily,
            // typed before sharing.
            foreach (var s in new[] { "Hope is an", "tether", "source", "Pray daily" })
                Assert.Contains(s, text);
        }

        // ---- helpers ----

        async Task<SermonsMenu> OpenNotesTab()
        {
            // The second child of the tabbed main page is the Notes tab.
            var tabs = (TabbedPage)App.MainPage;
            tabs.CurrentPage = tabs.Children[1];
            await Until(() => Top is SermonsMenu m && ((SermonsMenuViewModel)m.BindingContext).SermonsMenu != null && !((SermonsMenuViewModel)m.BindingContext).IsBusy);
            return (SermonsMenu)Top;
        }

        async Task<Notes> OpenNotes(SermonsMenu menu, int id)
        {
            var vm = (SermonsMenuViewModel)menu.BindingContext;
            menu.FindByName<ListView>("SermonsMenuListView").SelectedItem = vm.SermonsMenu.MenuItems.Single(i => i.ID == id);
            await Until(() => Top is Notes n && n.FindByName<CustomWebView>("webView").IsVisible && !((NotesViewModel)n.BindingContext).IsBusy);
            return (Notes)Top;
        }

        /// <summary>
        /// Reads titles from the list's ItemsSource rather than its cells, in the order the view
        /// model sorted them.
        /// </summary>
        static string[] Titles(Page page) => page.FindByName<ListView>("SermonsMenuListView").ItemsSource.Cast<SQLiteSermon>().Select(s => s.Title).ToArray();

        /// <summary>
        /// Reads a whole local table through the app's async SQLite connection.
        /// </summary>
        Task<List<T>> Local<T>() where T : new() => App.LocalAsyncDB.Table<T>().ToListAsync();

        Task<int> Sql(string sql, params object[] args) => App.LocalAsyncDB.ExecuteAsync(sql, args);

        /// <summary>
        /// Builds a server notes document for sermon id in the church's group, with one text
        /// fragment and one answer fragment (HasData 1, CharCount 9) whose text is the answer
        /// argument. The document ID is the member key, _sermon_, and the sermon id.
        /// </summary>
        static Server.SermonNotesDoc NotesDoc(int id, string title, string date, long ts, string tag, string answer) => new Server.SermonNotesDoc
        {
            ID = "mg-mary_sermon_" + id, CG = "cg-grace", MG = "mg-mary", Email = "mary@example.com", SermonID = id, Church = "Grace Hill Fellowship",
            Title = title, SubTitle = "2 Corinthians 9:6-15", DateGiven = date, UnixTimeStamp = ts, Tags = new List<string> { tag },
            NoteFragments = new List<Server.NoteFragment>
            {
                new Server.NoteFragment { NoteOrder = 1, FragmentIdx = 1, Text = "Generosity begins with", FontStyle = "r", FragType = "T" },
                new Server.NoteFragment { NoteOrder = 1, FragmentIdx = 2, Text = answer, CharCount = 9, HasData = 1 },
            },
        };
    }
}
