/*
 * Drives the app's Church tab end to end with xUnit facts that sign a member in, tap tiles, rows
 * and buttons, and then check both what the screen shows and what the server-side Store recorded.
 * Each fact reaches the tab through SignedIn and Loaded, moves between pages with Select or Open,
 * and waits with Until because page loads and saves finish asynchronously. The file reads and
 * writes Store under lock (Store) because the server side uses it too. Dialogs and action-sheet
 * answers go through HeadlessPlatform, and facts clear its dialog list wherever a later Said check
 * must see only new messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalvaNo.Host;
using CalvaNo.Stubs;
using CalvaNo.Views;
using Xamarin.Forms;
using Xunit;

namespace CalvaNo.Tests
{
    /// <summary>
    /// Top, Until, Store, Url, App, Start and StartSignedIn come from PhoneTest; the private
    /// helpers at the end wrap the steps the facts repeat.
    /// </summary>
    public class ChurchTabTests : PhoneTest
    {
        [Fact]
        public async Task ChurchMenuShowsTheChurchAndOpensItsTiles()
        {
            // SignedIn returns only after the church has loaded, so the header and tiles below are
            // already filled.
            var menu = await SignedIn();
            var lv = menu.FindByName<ListView>("ChurchMenuListView");

            Assert.Contains("Grace Hill Fellowship", Screen.Texts((View)lv.Header));
            // Tiles must come back in DisplayOrder 1 to 10 with none missing, so the menu keeps
            // the server's order.
            Assert.Equal(Enumerable.Range(1, 10).Select(i => (byte)i), Tiles(menu).Select(f => f.DisplayOrder));
            // The same ten features are also saved in the phone's local database, which the
            // restarts below read back.
            Assert.Equal(10, await App.LocalAsyncDB.Table<Models.Feature>().CountAsync());
            var church = ((ViewModels.ChurchMenuViewModel)menu.BindingContext).Church;
            // The logo is downloaded to a file on disk, not only referenced by URL.
            Assert.True(church.HasLogo && System.IO.File.Exists(church.LogoFile));

            // Earlier device calls are cleared so the check below sees only these three taps, in
            // the order they were made.
            StandIn.DeviceCalls.Clear();
            await Select(menu, "Give Online");
            await Select(menu, "Email the Office");
            await Select(menu, "Call the Office");
            Assert.Equal(new[] { "browser: https://gracehill.example/give", "email: office@gracehill.example", "dial: 217-555-0100" }, StandIn.DeviceCalls);

            // Every tile opens its own page type, and the fact pops back and waits for the menu
            // before the next tile, so a stale Top is never mistaken for the next page.
            foreach (var (title, page) in new (string, Type)[] { ("Prayer Requests", typeof(PrayersMenu)), ("Connection Card", typeof(CCard)),
                ("Events", typeof(EventsMenu)), ("Teams", typeof(TeamsMenu)), ("Announcements", typeof(AnnouncementsMenu)) })
            {
                await Select(menu, title);
                await Until(() => Top.GetType() == page);
                await Top.Navigation.PopAsync();
                await Until(() => Top == menu);
            }

            await Select(menu, "Messages");
            await Until(() => Top is SermonsMenu);

            // The server marks the subscription expired, and then the app restarts on the same
            // data folder, so what the phone saved earlier is still there.
            lock (Store) Store.ChurchByCG("cg-grace").IsSubscriptionExpired = true;
            Start(StandIn.DataFolder);
            menu = await Loaded();
            // With the subscription expired, the tile list is hidden and the expiry message
            // appears in its place.
            await Until(() => !menu.FindByName<ListView>("ChurchMenuListView").IsVisible);
            Assert.Contains("Your church's subscription has expired.  You can still access your saved sermon notes...", Screen.Read(App));

            // the server no longer knows the church: the tab keeps the one saved on the phone
            lock (Store) Store.Churches.Remove(Store.ChurchByCG("cg-grace"));
            // The restart goes through the same data folder, so the church saved on the phone is
            // still shown after the server has dropped it.
            Start(StandIn.DataFolder);
            menu = await Loaded();
            Assert.Contains("Grace Hill Fellowship", Screen.Texts((View)menu.FindByName<ListView>("ChurchMenuListView").Header));
        }

        [Fact]
        public async Task PrayerRequestIsCheckedThenAddedToTheList()
        {
            lock (Store) Store.ChurchByCG("cg-grace").BannedPhrases = "";   // no phrases: only the banned words refuse a text
            var prayers = await Open<PrayersMenu>(await SignedIn(), "Prayer Requests");
            var vm = (ViewModels.PrayersMenuViewModel)prayers.BindingContext;
            // The request list loads in the background; without this wait the screen read below
            // could run before any prayer is listed.
            await Until(() => vm.PrayersMenu?.Count > 0);
            Assert.Contains("Healing for my aunt", Screen.Read(App));

            // The first save is sent with both fields empty and must be refused with the "enter a
            // Short Description" message.
            var request = await NewPrayerRequest(vm);
            await SavePrayer(request);
            await Until(() => Said("Please enter a Short Description and Prayer"));
            TestPhone.Enter(request, "Enter a short title...", "Job interview");
            // The banned words still refuse this text, because only the phrases were emptied
            // above.
            TestPhone.Enter(request, "Enter your prayer request...", "Pray that the zorbleflap goes well.");
            await SavePrayer(request);
            await Until(() => Said("Please remove profanity before submitting"));
            // A clean text is accepted, and the request page then closes back to the list.
            TestPhone.Enter(request, "Enter your prayer request...", "Pray that my interview goes well.");
            await SavePrayer(request);

            // The new request is listed first, at index 0, with its title as Sub.
            await Until(() => Top == prayers && vm.PrayersMenu[0].Sub == "Job interview");
            // Exactly one matching prayer exists on the server; it is approved and carries the
            // signed-in member's MG and name.
            lock (Store) Assert.Single(Store.Prayers, p => p.Description.Contains("interview") && p.Approved && p.MG == "mg-mary" && p.By == "Mary Miller");
        }

        [Fact]
        public async Task PrayerRequestWaitsForApprovalUnlessFromStaffAndMutedMembersAreStopped()
        {
            lock (Store) Store.ChurchByCG("cg-grace").ApprovePrayerRequest = true;
            // With approval required, the first member's request is held back, while the second
            // account's request is listed at once; the third tuple value says which case to
            // expect.
            foreach (var (email, password, approved) in new[] { ("mary@example.com", "Grace123!", false), ("adam@example.com", "Admin123!", true) })
            {
                var prayers = await Open<PrayersMenu>(await SignedIn(email, password), "Prayer Requests");
                var vm = (ViewModels.PrayersMenuViewModel)prayers.BindingContext;
                await Until(() => vm.PrayersMenu != null);
                var request = await NewPrayerRequest(vm);
                TestPhone.Enter(request, "Enter a short title...", "From " + email);
                TestPhone.Enter(request, "Enter your prayer request...", "Please pray.");
                await SavePrayer(request);
                await Until(() => Top == prayers);
                // Only an approved request shows up in the phone's list right away.
                Assert.Equal(approved, vm.PrayersMenu.Any(p => p.Sub == "From " + email));
                // The "sent for approval" dialog appears only when the request is held back.
                Assert.Equal(!approved, Said("Your prayer request has been sent to the church for approval."));
                lock (Store) Assert.Single(Store.Prayers, p => p.Sub == "From " + email && p.Approved == approved);
                // The dialogs are cleared so the next pass's Said check cannot match this pass's
                // approval message.
                HeadlessPlatform.Dialogs.Clear();
            }

            // A muted member who starts a new request gets MutedMsg and stays on the prayers list,
            // with no request page pushed.
            var muted = await Open<PrayersMenu>(await SignedIn("max@example.com", "Muted123!"), "Prayer Requests");
            ((ViewModels.PrayersMenuViewModel)muted.BindingContext).GoToPrayerRequest.Execute(null);
            await Until(() => Said(Helpers.Settings.MutedMsg));
            Assert.Same(muted, Top);
        }

        [Fact]
        public async Task PrayerCommentsAreAddedEditedAndDeletedAndTheOwnPrayerDeleted()
        {
            var prayers = await Open<PrayersMenu>(await SignedIn(), "Prayer Requests");
            var menuVm = (ViewModels.PrayersMenuViewModel)prayers.BindingContext;
            await Until(() => menuVm.PrayersMenu?.Count > 0);
            // Setting SelectedItem is how a row tap is made here; it navigates to the prayer's
            // comments.
            prayers.FindByName<ListView>("PrayersMenuListView").SelectedItem = menuVm.PrayersMenu.Single(p => p.ID == "p1");
            await Until(() => Top is PrayerComments);
            var page = (PrayerComments)Top;
            var vm = (ViewModels.PrayerCommentsViewModel)page.BindingContext;
            // The page is ready once both existing comments are loaded and the comment box is
            // shown for this member.
            await Until(() => vm.Comments?.Count == 2 && Header(page).FindByName<View>("commentBox").IsVisible);
            Shows(Screen.Texts(Header(page), Screen.Read(App)), "Healing for my aunt", "Submitted by Mary Miller on 05/06/2024",
                "My aunt Ruth is in the hospital after surgery. Please pray for a quick recovery.", "Adam Adams: Praying for Ruth today.");

            // Add posts EditedComment; on success the list grows from 2 to 3 and the box is
            // cleared to "".
            vm.EditedComment = "Thank you all!";
            TestPhone.Tap(Header(page), "Add");
            await Until(() => vm.Comments.Count == 3 && vm.EditedComment == "");
            // The new comment is inserted at index 0, not appended.
            var added = vm.Comments[0];
            Assert.Equal(("Mary Miller: Thank you all!", "p1"), (added.ByAndComment, added.ParentID));
            lock (Store) Assert.Single(Store.PrayerComments, c => c.ID == added.ID && c.ParentID == "p1" && c.MG == "mg-mary");

            // Choosing Edit loads the comment's text back into EditedComment and makes it
            // CurrentComment.
            await ActOnComment(page, added, "Edit");
            Assert.Equal("Thank you all!", vm.EditedComment);
            vm.EditedComment = "Thank you, everyone!";
            // an unreachable server: the edit stays open and is not shown as saved
            Helpers.Settings.BaseURL = "http://127.0.0.1:9";
            TestPhone.Tap(Header(page), "Save");
            // The failed save ends with HasError set and IsBusy cleared, and CurrentComment still
            // points at the comment, so a second Save can retry the same edit.
            await Until(() => vm.HasError && !vm.IsBusy);
            Assert.DoesNotContain("Mary Miller: Thank you, everyone!", Screen.Read(App));
            Assert.Same(added, vm.CurrentComment);
            // With the real server URL restored, the same Save now succeeds without re-entering
            // the text.
            Helpers.Settings.BaseURL = Url;
            TestPhone.Tap(Header(page), "Save");
            await Until(() => Screen.Read(App).Contains("Mary Miller: Thank you, everyone!"));
            await Until(() => { lock (Store) return Store.PrayerComments.Single(c => c.ID == added.ID).Comment == "Thank you, everyone!"; });

            // a server that refuses the delete: the comment stays listed
            Helpers.Settings.BaseURL = Url + "/down";
            await ActOnComment(page, added, "Delete");
            // The refused delete surfaces the server's "Not Found" as ErrMsg, and the count stays
            // at 3.
            await Until(() => vm.ErrMsg == "Not Found" && !vm.IsBusy);
            Assert.Equal(3, vm.Comments.Count);
            Helpers.Settings.BaseURL = Url;
            await ActOnComment(page, added, "Delete");
            // The retried delete removes the comment from both the phone list and the server,
            // going from 3 back to 2.
            await Until(() => { lock (Store) return vm.Comments.Count == 2 && Store.PrayerComments.All(c => c.ID != added.ID); });

            // Delete Prayer closes the comments page and removes p1 from the menu list and from
            // the server.
            TestPhone.Tap(Header(page), "Delete Prayer");
            await Until(() => Top == prayers && menuVm.PrayersMenu.All(p => p.ID != "p1"));
            await Until(() => { lock (Store) return Store.Prayers.All(p => p.ID != "p1"); });
        }

        [Fact]
        public async Task CommentsWithBannedWordsOrFromMutedMembersAreNotSent()
        {
            // A member with a banned word should get the profanity message; a muted member passes
            // null, which means the MutedMsg dialog below.
            foreach (var (email, password, message) in new[] { ("mary@example.com", "Grace123!", "Please remove profanity before submitting"),
                ("max@example.com", "Muted123!", null) })
            {
                await SignedIn(email, password);
                // The comments page is built for p1 directly, without going through the menu.
                var prayer = new PrayerComments("p1");
                await Top.Navigation.PushAsync(prayer);
                var pvm = (ViewModels.PrayerCommentsViewModel)prayer.BindingContext;
                await Until(() => pvm.Comments != null && Header(prayer).FindByName<View>("commentBox").IsVisible);
                // The announcement page is created early so its view model can be read, and it is
                // pushed only after the prayer comment is tried.
                var news = new AnnouncementDetails("an1");
                var avm = (ViewModels.AnnouncementDetailsViewModel)news.BindingContext;
                // Dialogs are cleared so the count below covers only this pass's three attempts.
                HeadlessPlatform.Dialogs.Clear();
                // This text and the two below differ in case, repeated spaces and a line break,
                // yet all three must be refused.
                pvm.EditedComment = "Wibble   WOBBLE to you";
                TestPhone.Tap(Header(prayer), "Add");
                await Top.Navigation.PushAsync(news);
                await Until(() => avm.Comments != null && Header(news).FindByName<View>("commentBox").IsVisible);
                avm.EditedComment = "what a zorbleflap";
                TestPhone.Tap(Header(news), "Add");
                avm.EditedComment = "what a \ngrumbledonk";
                TestPhone.Tap(Header(news), "Add");
                // Nothing is expected to change on screen, so a fixed delay gives the refused
                // sends time to show their dialogs.
                await Task.Delay(300);
                // Three attempts must give three matching dialogs, one for each send.
                Assert.Equal(3, HeadlessPlatform.Dialogs.Count(d => d.Contains(message ?? Helpers.Settings.MutedMsg)));
                // Neither list gains a comment: both stay at their loaded count of 2.
                Assert.Equal((2, 2), (pvm.Comments.Count, avm.Comments.Count));
                // The server total stays 5 on both passes, so no refused comment reached it.
                lock (Store) Assert.Equal(5, Store.PrayerComments.Count + Store.AnnouncementComments.Count);
            }
        }

        [Fact]
        public async Task ConnectionCardIsBuiltFromTheServerAndItsAnswersPosted()
        {
            var card = await Open<CCard>(await SignedIn(), "Connection Card");
            var vm = (ViewModels.CCardViewModel)card.BindingContext;
            // The card is built from the server's questions; the Submit button appears only once
            // they have loaded.
            await Until(() => !vm.IsBusy && Screen.Read(App).Contains("Submit"));
            var shown = Screen.Read(App);
            Shows(shown, "Welcome! We are glad you are here.", "This is my...", "Second visit",
                "Be baptized", "How did you hear about us?", "Prayer requests or comments");
            // Fields the server did not ask for, such as Phone, City, ZIP and Add Child, are not
            // built at all.
            Assert.Empty(shown.Intersect(new[] { "Phone", "City", "ZIP", "Add Child" }));

            TestPhone.Tap(card, "Be baptized");
            TestPhone.Tap(card, "Second visit");
            // After the "Second visit" tap, "First visit" is tapped too; only two choice items
            // reach the server below.
            TestPhone.Tap(card, "First visit");
            // Answer finds a text question's input by its ConnectItem ID; text questions here have
            // one-character IDs.
            Answer(card, "7").Text = "A friend";
            Answer(card, "8").Text = "Glad to be here";
            TestPhone.Tap(card, "Submit");

            // A successful submit returns to the Church menu.
            await Until(() => Top is ChurchMenu);
            lock (Store)
            {
                var sent = Assert.Single(Store.CardSubmissions);
                Assert.Equal(("mg-mary", "cg-grace"), (sent.MG, sent.CG));
                // A one-character ID is a text answer and is shown as id=value; longer IDs are
                // chosen options shown alone, and OrderBy makes the comparison independent of send
                // order.
                Assert.Equal(new[] { "51", "62", "7=A friend", "8=Glad to be here" },
                    sent.Items.Select(i => i.ConnectCardID.Length == 1 ? i.ConnectCardID + "=" + i.Value : i.ConnectCardID).OrderBy(x => x));
            }
        }

        [Fact]
        public async Task EventAttendanceIsPostedChangedAndWithdrawn()
        {
            var events = await Open<EventsMenu>(await SignedIn(), "Events");
            var vm = (ViewModels.EventsMenuViewModel)events.BindingContext;
            // The member attends only the first of the three events.
            await Until(() => vm.EventsMenu?.MenuItems?.Count == 3);
            Assert.Equal(new[] { true, false, false }, vm.EventsMenu.MenuItems.Select(e => e.IsAttending));
            Assert.Contains("Men's Breakfast", Screen.Read(App));

            // The event page shows 5 of 100 attendees, including this member's 3.
            var details = await OpenEvent(events, 501);
            var dvm = (ViewModels.EventDetailsViewModel)details.BindingContext;
            Shows(Screen.Read(App), "Community Picnic", "Attendees: 5/100", "Volunteers: 1/10");
            // Every action sheet is answered with "Change Attendees Count", so the Attending tap
            // opens the registration dialog.
            HeadlessPlatform.AnswerActionSheet = a => "Change Attendees Count";
            TestPhone.Tap(details, "Attending");
            await Until(() => dvm.ShowAttendingDlg);
            var attendees = details.FindByName<Entry>("attendeesEntry");
            // The dialog is prefilled with the member's current registration of 3.
            Assert.Equal("3", attendees.Text);
            attendees.Text = "8";
            TestPhone.Tap(details, "Cancel");
            // Cancel discards the typed 8 and restores the saved 3.
            Assert.Equal("3", attendees.Text);
            TestPhone.Tap(details, "Attending");
            await Until(() => dvm.ShowAttendingDlg);
            attendees.Text = "4";
            // A non-digit entry is rejected, and the text stays at "4".
            attendees.Text = "4x";
            Assert.Equal("4", attendees.Text);
            details.FindByName<Entry>("volunteersEntry").Text = "2";
            TestPhone.Tap(details, "Save");
            // The page has no main thread here: let the save finish (its dialog closed) before the next tap.
            await Until(() => Said("We have saved your registration information!") && Registration(501) is { Attendees: 4, Volunteers: 2 } && !dvm.ShowAttendingDlg);

            // The withdraw answer deletes the registration on the server and resets
            // ScheduledEventParticipantID to 0.
            HeadlessPlatform.AnswerActionSheet = a => "No Longer Attending";
            TestPhone.Tap(details, "Attending");
            await Until(() => Said("We have updated your registration!") && Registration(501) == null && dvm.EventDetails.ScheduledEventParticipantID == 0);
            // With no registration, the button reads "Attend" instead of "Attending".
            Assert.Equal("Attend", details.FindByName<Button>("attendButton").Text);

            TestPhone.Tap(details, "Attend");
            await Until(() => dvm.ShowAttendingDlg);
            // A new registration starts with both entries empty rather than with the old counts.
            Assert.Equal(("", ""), (attendees.Text, details.FindByName<Entry>("volunteersEntry").Text));
            attendees.Text = "1";
            TestPhone.Tap(details, "Save");
            // The empty volunteers entry is saved as 0.
            await Until(() => Registration(501) is { Attendees: 1, Volunteers: 0 } && !dvm.ShowAttendingDlg);
            Assert.Equal("Attending", details.FindByName<Button>("attendButton").Text);
            await details.Navigation.PopAsync();
            details = await OpenEvent(events, 501);
            // The other attendees were 5 − 3 = 2, so the member's new 1 makes 2 + 1 = 3 of 100.
            Assert.Contains("Attendees: 3/100", Screen.Read(App));

            // A 30-person registration from another member fills event 502, shown below as 30/30.
            lock (Store) Store.Participants.Add(new Server.Participant { ID = 9100, EventID = 502, MG = "mg-adam", Attendees = 30 });
            await details.Navigation.PopAsync();
            details = await OpenEvent(events, 502);
            Assert.Contains("Attendees: 30/30", Screen.Read(App));
            TestPhone.Tap(details, "Attend");
            // A full event shows "The event is full" instead of the registration dialog.
            await Until(() => Said("The event is full"));
            Assert.False(((ViewModels.EventDetailsViewModel)details.BindingContext).ShowAttendingDlg);
        }

        [Fact]
        public async Task TeamIsJoinedAndLeftAndItsLeaderContacted()
        {
            var teams = await Open<TeamsMenu>(await SignedIn(), "Teams");
            var vm = (ViewModels.TeamsMenuViewModel)teams.BindingContext;
            // The menu lists two teams.
            await Until(() => vm.TeamsMenu?.MenuItems?.Count == 2);
            var screen = Screen.Read(App);
            Assert.Contains("Greeters", screen);
            // Exactly one row is labeled "Your Team".
            Assert.Single(screen, "Your Team");

            // Setting SelectedItem opens the Greeters details; the wait below also covers its
            // load.
            teams.FindByName<ListView>("TeamsMenuListView").SelectedItem = vm.TeamsMenu.MenuItems.Single(t => t.Name == "Greeters");
            await Until(() => Top is TeamDetails d && ((ViewModels.TeamDetailsViewModel)d.BindingContext).TeamDetails != null);
            var details = (TeamDetails)Top;
            Shows(Screen.Read(App), "Smile, hand out bulletins and help visitors find their way.", "Adam Adams");

            TestPhone.Tap(details, "Join Team");
            // Joining asks for confirmation, then puts the member's MG in team 302 on the server
            // and flips the button to "Leave Team".
            await Until(() => Said("Are you sure you want to join the Greeters team?") && Members("302").Contains("mg-mary")
                && Screen.Texts(details).Contains("Leave Team"));
            TestPhone.Tap(details, "Leave Team");
            // Leaving reverses the join: the member is removed on the server and the button reads
            // "Join Team" again.
            await Until(() => Said("Are you sure you want to leave the Greeters team?") && !Members("302").Contains("mg-mary")
                && Screen.Texts(details).Contains("Join Team"));

            // Cleared so the check below sees only the Contact Leader call.
            StandIn.DeviceCalls.Clear();
            TestPhone.Tap(details, "Contact Leader");
            // Contact Leader opens an email to the team leader's address.
            await Until(() => StandIn.DeviceCalls.Contains("email: adam@example.com"));
        }

        [Fact]
        public async Task AnnouncementIsShownWithItsButtonsAndCommentsAddedEditedAndDeleted()
        {
            var news = await Open<AnnouncementsMenu>(await SignedIn(), "Announcements");
            var vm = (ViewModels.AnnouncementsMenuViewModel)news.BindingContext;
            await Until(() => vm.AnnouncementsMenu?.Count > 0);
            // The titles are sorted before comparing, so the server's list order does not matter.
            Assert.Equal(new[] { "Church Picnic Sunday", "New Sermon Series: Rooted" }, vm.AnnouncementsMenu.Select(a => a.Title).OrderBy(t => t));

            news.FindByName<ListView>("AnnouncementsMenuListView").SelectedItem = vm.AnnouncementsMenu.Single(a => a.ID == "an1");
            await Until(() => Top is AnnouncementDetails d && Header(d).FindByName<View>("commentBox").IsVisible);
            var page = (AnnouncementDetails)Top;
            var dvm = (ViewModels.AnnouncementDetailsViewModel)page.BindingContext;
            var header = Header(page);
            Shows(Screen.Texts(header, Screen.Read(App)), "Church Picnic Sunday", "Join us after the 10am service for food and games in Washington Park.",
                "Mary Miller: We will bring dessert!");
            // The announcement image is loaded from the server's blob path under Url.
            Assert.Equal(Url + "/blobs/announcements/picnic.jpg", ((UriImageSource)header.FindByName<Image>("announcementImg").Source).Uri.ToString());
            StandIn.DeviceCalls.Clear();
            TestPhone.Tap(header, "Link");
            TestPhone.Tap(header, "Email");
            TestPhone.Tap(header, "Call");
            // The three taps complete asynchronously, so the wait for three calls comes before the
            // ordered comparison.
            await Until(() => StandIn.DeviceCalls.Count == 3);
            Assert.Equal(new[] { "browser: https://gracehill.example/picnic", "email: events@gracehill.example", "dial: 217-555-0110" }, StandIn.DeviceCalls);

            dvm.EditedComment = "See you there";
            TestPhone.Tap(header, "Add");
            // The comment is added and the box cleared, as on the prayer page, and the list goes
            // from 2 to 3.
            await Until(() => dvm.Comments.Count == 3 && dvm.EditedComment == "");
            var added = dvm.Comments[0];
            // The new comment is tied to its announcement through AnnouncementID.
            Assert.Equal("an1", added.AnnouncementID);
            lock (Store) Assert.Single(Store.AnnouncementComments, c => c.ID == added.ID && c.AnnouncementID == "an1" && c.Comment == "See you there");

            // This edit has no failure case; it checks the saved text on screen and on the server.
            await ActOnComment(page, added, "Edit");
            dvm.EditedComment = "See you all there";
            TestPhone.Tap(header, "Save");
            await Until(() => Screen.Read(App).Contains("Mary Miller: See you all there"));
            await Until(() => { lock (Store) return Store.AnnouncementComments.Single(c => c.ID == added.ID).Comment == "See you all there"; });

            await ActOnComment(page, added, "Delete");
            // Deleting brings the list back to 2 and removes the comment from the server.
            await Until(() => { lock (Store) return dvm.Comments.Count == 2 && Store.AnnouncementComments.All(c => c.ID != added.ID); });
            Assert.DoesNotContain("Mary Miller: See you all there", Screen.Read(App));
        }

        [Fact]
        public async Task AdminCreatesSchedulesEditsAndDeletesAnnouncementsWithAPicture()
        {
            var admin = await Open<AnnouncementsAdminMenu>(await SignedIn("adam@example.com", "Admin123!"), "Announcements");
            var vm = (ViewModels.AnnouncementsAdminMenuViewModel)admin.BindingContext;
            // The admin list groups announcements under three keys.
            await Until(() => vm.AnnouncementsAdminMenu?.Count == 3);
            // IDs are sorted inside each group so the check does not depend on row order.
            Assert.Equal(new[] { "0:an4", "1:an3", "2:an1,an2" }, vm.AnnouncementsAdminMenu.OrderBy(g => g.Key)
                .Select(g => g.Key + ":" + string.Join(",", g.Select(a => a.ID).OrderBy(x => x))));

            var page = await NewAnnouncement(vm);
            TestPhone.Tap(page, "Save Draft");
            // Saving an empty form lists every missing field at once, one per line, and keeps the
            // page open.
            Assert.Equal("Title is required\nAnnouncement is required\nNotification Msg is required", page.FindByName<Label>("errMsgLabel").Text);
            TestPhone.Enter(page, "Enter a title...", "Bake Sale");
            TestPhone.Enter(page, "Enter the announcement...", "Pies and cakes after the service.");
            TestPhone.Enter(page, "Enter the notification message...", "Bake sale Sunday");
            // An address without "@" is refused with "Email is not valid" on the next save.
            page.FindByName<Entry>("emailEntry").Text = "bakers-at-example";
            TestPhone.Tap(page, "Save Draft");
            Assert.Contains("Email is not valid", Screen.Read(App));
            page.FindByName<Entry>("emailEntry").Text = "bakers@example.com";

            // The picker will return a 400 by 300 picture built by the test.
            PhoneSettings.PickImagePath = TestPhone.Picture(400, 300);
            TestPhone.Tap(page, "Add Image");
            await Until(() => page.FindByName<Image>("announcementImg").IsVisible);
            var first = ((UriImageSource)page.FindByName<Image>("announcementImg").Source).Uri.ToString();
            TestPhone.Tap(page, "Remove Image");
            await Until(() => !page.FindByName<Image>("announcementImg").IsVisible);
            // Remove Image deletes the uploaded blob from the server, not only from the page.
            lock (Store) Assert.DoesNotContain("announcements/" + first.Split('/').Last(), Store.Blobs.Keys);
            TestPhone.Tap(page, "Add Image");
            await Until(() => page.FindByName<Image>("announcementImg").IsVisible);
            var picture = ((UriImageSource)page.FindByName<Image>("announcementImg").Source).Uri.ToString();
            // The second upload is stored under the announcements blob path and shown from there.
            Assert.StartsWith(Url + "/blobs/announcements/", picture);
            lock (Store) Assert.Equal(new byte[] { 0xFF, 0xD8 }, Store.Blobs["announcements/" + picture.Split('/').Last()].Take(2));
            TestPhone.Tap(page, "Save Draft");
            await Until(() => Top == admin);
            // A draft is saved with PublishCode 0, and ImgNm holds the last segment of the picture
            // URL.
            Assert.Equal((0, picture.Split('/').Last()), Saved("Bake Sale", a => (a.PublishCode, a.ImgNm)));

            page = await NewAnnouncement(vm);
            FillAnnouncement(page, "Choir Concert");
            TestPhone.Tap(page, "Publish");
            await Until(() => Top == admin);
            // Publish saves with PublishCode 2.
            Assert.Equal(2, Saved("Choir Concert", a => a.PublishCode));

            page = await NewAnnouncement(vm);
            FillAnnouncement(page, "Easter Brunch");
            TestPhone.Tap(page, "Schedule");
            var dialog = page.FindByName<ContentView>("scheduleDlgHost");
            // The schedule dialog's date and time pickers are set directly, and the confirm button
            // is then clicked.
            TestPhone.Descendants(dialog).OfType<DatePicker>().Single().Date = new DateTime(2031, 4, 13);
            TestPhone.Descendants(dialog).OfType<TimePicker>().Single().Time = new TimeSpan(10, 30, 0);
            page.FindByName<Button>("confirmScheduleButton").SendClicked();
            await Until(() => Top == admin);
            // Scheduling saves PublishCode 1 and combines the picked date and time into
            // DatePublished.
            Assert.Equal((1, new DateTime(2031, 4, 13, 10, 30, 0)), Saved("Easter Brunch", a => (a.PublishCode, a.DatePublished)));

            // The list holds 4 loaded announcements plus the 3 just saved, for a total of 7,
            // before a row action is tried.
            await Until(() => vm.AnnouncementsAdminMenu?.Sum(g => g.Count) == 7 && !vm.IsBusy);
            RowAction(admin, "an2", "Edit");
            await Until(() => Top is AnnouncementAdmin a && a.FindByName<Entry>("titleEntry").Text == "New Sermon Series: Rooted");
            page = (AnnouncementAdmin)Top;
            // The title is changed through the entry's Text, and then the notification message is
            // entered.
            page.FindByName<Entry>("titleEntry").Text = "Sermon Series: Rooted";
            TestPhone.Enter(page, "Enter the notification message...", "New series");
            TestPhone.Tap(page, "Publish");
            await Until(() => Top == admin);
            // The renamed announcement keeps ID an2, so Edit updates it in place instead of
            // creating a new one.
            Assert.Equal("an2", Saved("Sermon Series: Rooted", a => a.ID));

            await Until(() => vm.AnnouncementsAdminMenu?.Sum(g => g.Count) == 7 && !vm.IsBusy);
            RowAction(admin, "an1", "Delete");
            // The total drops from 7 to 6 once the delete has finished.
            await Until(() => vm.AnnouncementsAdminMenu.Sum(g => g.Count) == 6 && !vm.IsBusy);
            lock (Store)
            {
                Assert.DoesNotContain(Store.Announcements, a => a.ID == "an1");
                // Deleting an1 also removes its picture blob on the server.
                Assert.DoesNotContain("announcements/picnic.jpg", Store.Blobs.Keys);
            }
        }

        [Fact]
        public async Task TappedNotificationOpensItsPrayerOrAnnouncementAndLeavesToTheTabs()
        {
            await SignedIn();
            // An opened notification with no data leaves the app on the Church menu.
            Com.OneSignal.OneSignal.Current.DeliverOpened(null);
            Assert.IsType<ChurchMenu>(Top);
            foreach (var (key, id, text) in new[] { ("prayerId", "p1", "Healing for my aunt"), ("announcementId", "an2", "New Sermon Series: Rooted") })
            {
                // Each pass opens a notification whose payload key names a prayer or an
                // announcement.
                Com.OneSignal.OneSignal.Current.DeliverOpened(new Dictionary<string, object> { [key] = id });
                // The opened item replaces MainPage with a NavigationPage holding just that page,
                // and its comment header shows the item's text.
                await Until(() => App.MainPage is NavigationPage nav && nav.Navigation.NavigationStack.Count == 1
                    && Top.FindByName<ListView>("commentsListView")?.Header is View header && Screen.Texts(header).Contains(text));
                Assert.IsType(key == "prayerId" ? typeof(PrayerComments) : typeof(AnnouncementDetails), Top);
                ((ViewModels.BaseViewModel)Top.BindingContext).BackCommand.Execute(null);
                await Until(() => App.MainPage is MainPage && Top is ChurchMenu);
            }
        }

        /// <summary>Mary (or another member) signed in, on the Church tab once its church has loaded.</summary>
        async Task<ChurchMenu> SignedIn(string email = "mary@example.com", string password = "Grace123!")
        {
            // StartSignedIn starts the app already signed in as the given member; Loaded then
            // waits for the church.
            await StartSignedIn(email, password);
            return await Loaded();
        }

        /// <summary>
        /// Top is taken as the Church menu, and the wait ends only when the view model is not busy
        /// and the church has a name.
        /// </summary>
        async Task<ChurchMenu> Loaded()
        {
            var menu = (ChurchMenu)Top;
            var vm = (ViewModels.ChurchMenuViewModel)menu.BindingContext;
            await Until(() => !vm.IsBusy && vm.Church?.Name != null);
            return menu;
        }

        /// <summary>
        /// Open selects a tile and returns the page once a page of type T is on top; it waits
        /// forever if the tile opens something else.
        /// </summary>
        async Task<T> Open<T>(ChurchMenu menu, string title) where T : Page
        {
            await Select(menu, title);
            await Until(() => Top is T);
            return (T)Top;
        }

        /// <summary>
        /// The new-request command pushes the PrayerRequest page, which is returned once it is on
        /// top.
        /// </summary>
        async Task<PrayerRequest> NewPrayerRequest(ViewModels.PrayersMenuViewModel vm)
        {
            vm.GoToPrayerRequest.Execute(null);
            await Until(() => Top is PrayerRequest);
            return (PrayerRequest)Top;
        }

        /// <summary>
        /// The command is run with the view model's own PrayerRequest, and the short delay lets its
        /// async work start before the caller checks dialogs.
        /// </summary>
        static async Task SavePrayer(PrayerRequest page)
        {
            var vm = (ViewModels.PrayerRequestViewModel)page.BindingContext;
            vm.AddPrayerRequest.Execute(vm.PrayerRequest);
            await Task.Delay(100);
        }

        /// <summary>Taps a comment row and picks Edit or Delete from its action sheet (a delete is confirmed).</summary>
        async Task ActOnComment(Page page, object comment, string action)
        {
            // The answer is set before the row is selected, so the action sheet that opens takes
            // this action.
            HeadlessPlatform.AnswerActionSheet = a => action;
            page.FindByName<ListView>("commentsListView").SelectedItem = comment;
            // The comment's action sheet is found by its "Comment [" prefix.
            await Until(() => Said("Comment ["));
            // Cleared so a caller's later Said check sees only dialogs from after this action.
            HeadlessPlatform.Dialogs.Clear();
            // Later sheets are answered with Cancel, so they do not repeat this action.
            HeadlessPlatform.AnswerActionSheet = a => a.Cancel;
        }

        /// <summary>The page's header above its comment list (the announcement or prayer, and the comment box).</summary>
        static View Header(Page page) => (View)page.FindByName<ListView>("commentsListView").Header;

        /// <summary>The entry or editor of a connection-card text question.</summary>
        static InputView Answer(Page card, string id) => card.FindByName<StackLayout>("mainStackLayout").Children
            .SelectMany(c => TestPhone.Descendants(c).Prepend(c)).OfType<InputView>().Single(v => (v.BindingContext as Models.ConnectItem)?.ID == id);

        /// <summary>
        /// Each text must be an exact entry in the screen list, not a part of one.
        /// </summary>
        static void Shows(List<string> screen, params string[] texts)
        {
            foreach (var text in texts)
                Assert.Contains(text, screen);
        }

        /// <summary>
        /// The lock guards against dialogs being added while the list is read; a match is any
        /// dialog containing the text.
        /// </summary>
        static bool Said(string text)
        {
            lock (HeadlessPlatform.Dialogs) return HeadlessPlatform.Dialogs.Any(d => d.Contains(text));
        }

        /// <summary>
        /// The wait for the list to be back on top, loaded and idle keeps a selection from landing
        /// on a page that is still closing.
        /// </summary>
        async Task<EventDetails> OpenEvent(EventsMenu events, long id)
        {
            var vm = (ViewModels.EventsMenuViewModel)events.BindingContext;
            await Until(() => Top == events && vm.EventsMenu?.MenuItems?.Count > 0 && !vm.IsBusy);
            events.FindByName<ListView>("EventsMenuListView").SelectedItem = vm.EventsMenu.MenuItems.Single(e => e.ID == id);
            // The details page counts as open only when its view model has loaded EventDetails and
            // is no longer busy.
            await Until(() => Top is EventDetails { BindingContext: ViewModels.EventDetailsViewModel { IsBusy: false, EventDetails: not null } });
            return (EventDetails)Top;
        }

        /// <summary>
        /// Returns null when the member has no registration for the event, which the withdraw check
        /// relies on.
        /// </summary>
        Server.Participant Registration(long eventId)
        {
            lock (Store) return Store.Participants.Find(p => p.EventID == eventId && p.MG == "mg-mary");
        }

        List<string> Members(string teamId)
        {
            // ToList copies the members under the lock, so callers can search the copy after the
            // lock is released.
            lock (Store) return Store.Teams.Single(t => t.ID == teamId).MemberMGs.ToList();
        }

        async Task<AnnouncementAdmin> NewAnnouncement(ViewModels.AnnouncementsAdminMenuViewModel vm)
        {
            // The wait checks for a bound title entry and an idle view model, and the short delay
            // gives the page time to finish setting up.
            vm.GoToAddAnnouncement.Execute(null);
            await Until(() => Top is AnnouncementAdmin a && a.FindByName<Entry>("titleEntry").BindingContext != null && !((ViewModels.BaseViewModel)a.BindingContext).IsBusy);
            await Task.Delay(100);
            return (AnnouncementAdmin)Top;
        }

        /// <summary>
        /// The body and message come from the title; for example, "Choir Concert" gives "Choir
        /// Concert for everyone." and "Choir Concert!".
        /// </summary>
        static void FillAnnouncement(Page page, string title)
        {
            TestPhone.Enter(page, "Enter a title...", title);
            TestPhone.Enter(page, "Enter the announcement...", title + " for everyone.");
            TestPhone.Enter(page, "Enter the notification message...", title + "!");
        }

        T Saved<T>(string title, Func<Server.Announcement, T> what)
        {
            // Single throws unless exactly one announcement has this title.
            lock (Store) return what(Store.Announcements.Single(a => a.Title == title));
        }

        /// <summary>Runs a row's context action (Edit or Delete) in the admin announcements list.</summary>
        static void RowAction(Page admin, string id, string action)
        {
            // Cells are read through TemplatedItems because the grouped ListView keeps its cells
            // per group.
            var groups = ((ITemplatedItemsView<Cell>)admin.FindByName<ListView>("AnnouncementsAdminMenuListView")).TemplatedItems;
            // All groups are flattened, and the one cell bound to the given ID is picked.
            var cell = Enumerable.Range(0, groups.Count).SelectMany(g => groups.GetGroup(g))
                .Single(c => (c.BindingContext as Models.AnnouncementsMenuItem)?.ID == id);
            ((IMenuItemController)cell.ContextActions.Single(m => m.Text == action)).Activate();
        }


        /// <summary>
        /// A null ItemsSource gives an empty list, so a Single lookup fails clearly instead of with
        /// a null reference.
        /// </summary>
        List<Models.Feature> Tiles(ChurchMenu menu) =>
            ((IEnumerable<Models.Feature>)menu.FindByName<ListView>("ChurchMenuListView").ItemsSource ?? new Models.Feature[0]).ToList();

        async Task Select(ChurchMenu menu, string title)
        {
            // Setting SelectedItem stands for a tile tap; Single throws if no tile or more than
            // one has the title.
            menu.FindByName<ListView>("ChurchMenuListView").SelectedItem = Tiles(menu).Single(f => f.Title == title);
            // The short delay lets the page push triggered by the selection start before the
            // caller waits on Top.
            await Task.Delay(100);
        }
    }
}
