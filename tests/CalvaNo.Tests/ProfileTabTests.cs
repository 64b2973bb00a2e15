using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CalvaNo.Helpers;
using CalvaNo.Host;
using SQLiteSermon = CalvaNo.Models.SQLiteSermon;
using CalvaNo.Stubs;
using CalvaNo.ViewModels;
using CalvaNo.Views;
using ImageCircle.Forms.Plugin.Abstractions;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;

namespace CalvaNo.Tests
{
    public class ProfileTabTests : PhoneTest
    {
        [Fact]
        public async Task ProfileMenuShowsTheMemberAndSwapsThePicture()
        {
            var menu = await OpenProfileTab();
            var sermons = await App.LocalAsyncDB.Table<SQLiteSermon>().CountAsync();
            var screen = Screen.Read(App);
            Assert.Contains("Mary Miller", screen);
            // The completed count shown equals the number of sermons in the local table after
            // sign-in.
            Assert.Contains($"{sermons} Completed Sermons", screen);
            Assert.Equal(new[] { "My Account", "Church", "Profile Information", "Notification Preferences", "Help", "About App" },
                ((ProfileMenuViewModel)menu.BindingContext).ProfileMenu.MenuItems.Select(m => m.Text));
            Assert.EndsWith("/blobs/profilepictures/mary-miller.jpg", ShownPicture(menu));

            // a cancelled pick changes nothing
            HeadlessPlatform.AnswerActionSheet = a => "Upload";
            TapPicture(menu);
            await Task.Delay(500);
            Assert.EndsWith("/mary-miller.jpg", ShownPicture(menu));
            Assert.Equal("mary-miller.jpg", Store.MemberByMG("mg-mary").ImgName);
            Assert.True(Store.Blobs.ContainsKey("profilepictures/mary-miller.jpg"));

            // upload: resized to 300x300, old blob deleted, new one stored, the server told, shown from the blob URL
            PhoneSettings.PickImagePath = TestPhone.Picture(640, 480);
            TapPicture(menu);
            // The shown URL changes only once the upload has finished and the member record points
            // at the new name.
            await Until(() => !ShownPicture(menu).EndsWith("/mary-miller.jpg"));
            var name = Store.MemberByMG("mg-mary").ImgName;
            Assert.EndsWith(".jpg", name);
            Assert.Equal(Settings.StorageProfPicBaseURL + name, ShownPicture(menu));
            Assert.False(Store.Blobs.ContainsKey("profilepictures/mary-miller.jpg"));
            // The image is downloaded over HTTP from the shown URL and decoded with SkiaSharp to
            // read its size.
            using (var shown = SKBitmap.Decode(await new HttpClient().GetByteArrayAsync(ShownPicture(menu))))
                Assert.Equal((300, 300), (shown.Width, shown.Height));

            // clear: the blob is deleted and the placeholder comes back
            HeadlessPlatform.AnswerActionSheet = a => "Clear";
            TapPicture(menu);
            await Until(() => ShownPicture(menu).EndsWith("/" + Settings.StorageDefaultProfPic));
            Assert.False(Store.Blobs.ContainsKey("profilepictures/" + name));
            Assert.Equal(Settings.StorageDefaultProfPic, Store.MemberByMG("mg-mary").ImgName);

            // the placeholder itself is never deleted
            TapPicture(menu);
            // A count of two means this second Clear, on the placeholder, also raised an Attention
            // dialog. The short delay then leaves time for any wrong change before checking that
            // the placeholder and its blob remain.
            await Until(() => HeadlessPlatform.Dialogs.Count(d => d.StartsWith("Attention...")) == 2);
            await Task.Delay(300);
            Assert.EndsWith("/" + Settings.StorageDefaultProfPic, ShownPicture(menu));
            Assert.True(Store.Blobs.ContainsKey("profilepictures/" + Settings.StorageDefaultProfPic));
        }

        [Fact]
        public async Task ClearingAsksFirst()
        {
            var menu = await OpenProfileTab();
            HeadlessPlatform.AnswerActionSheet = a => "Clear";
            // Declining the confirmation must leave both the shown picture and its blob untouched.
            HeadlessPlatform.AnswerAlert = a => false;
            TapPicture(menu);
            await Until(() => HeadlessPlatform.Dialogs.Any(d => d.StartsWith("Attention...: Clear Profile Image?")));
            await Task.Delay(300);
            Assert.EndsWith("/mary-miller.jpg", ShownPicture(menu));
            Assert.True(Store.Blobs.ContainsKey("profilepictures/mary-miller.jpg"));
        }

        [Fact]
        public async Task MyAccountShowsTheMemberAndSavesLocallyAndOnTheServer()
        {
            var menu = await OpenProfileTab();
            var page = await Open<MyAccount>(menu, "My Account");
            var vm = (MyAccountViewModel)page.BindingContext;
            var screen = Screen.Texts(page);
            foreach (var text in new[] { "Mary", "Miller", "mary@example.com", "217-555-0101", "tom@example.com" })
                Assert.Contains(text, screen);
            // The first check box on the page is the married one. Its two icons show the unticked
            // or ticked state, so visibility false then true means ticked.
            var married = TestPhone.Descendants(page).OfType<UserControls.CheckBox>().First();
            Assert.Equal(new[] { false, true }, TestPhone.Descendants(married).OfType<FontAwesomeIcon>().Select(i => i.IsVisible)); // ticked

            // unticking the married box hides the spouse field, and the member is no longer married
            TestPhone.Tap(page, "Married");
            Assert.False(vm.Member.IsMarried);
            Assert.Equal(new[] { true, false }, TestPhone.Descendants(married).OfType<FontAwesomeIcon>().Select(i => i.IsVisible));
            Assert.DoesNotContain("tom@example.com", Screen.Texts(page));
            TestPhone.Tap(page, "Married");
            Assert.True(vm.Member.IsMarried);
            Assert.Contains("Spouse Email", Screen.Texts(page));

            vm.Member.FirstName = "Maria";
            vm.Member.Phone = "217-555-0199";
            // A wrong current password must stop only the password change; the name and phone
            // still save.
            ChangePassword(page, "wrong", "Hope456!");
            vm.SaveCommand.Execute(vm.Member);
            await Until(() => Top is ProfileMenu && Store.MemberByMG("mg-mary").FirstName == "Maria");
            var m = Store.MemberByMG("mg-mary");
            // The server keeps the original password because the current one given was wrong.
            Assert.Equal("Grace123!", m.PW);
            Assert.Equal(("Maria", "217-555-0199", true, "tom@example.com"), (m.FirstName, m.Phone, m.IsMarried, m.SpouseEmail));
            Assert.Equal(("Maria", "217-555-0199"), (Settings.FirstName, Settings.Phone));
            Assert.Equal("mary-miller.jpg", m.ImgName);
            Assert.EndsWith("/mary-miller.jpg", Settings.ImgURL);

            // with the current password the new one takes, and the phone keeps it for the next change:
            // a sign-in on a new data folder needs the last one
            foreach (var (current, password) in new[] { ("Grace123!", "Hope456!"), (null, "Ironwood^37") })
            {
                page = await Open<MyAccount>(menu, "My Account");
                ChangePassword(page, current, password);
                ((MyAccountViewModel)page.BindingContext).SaveCommand.Execute(((MyAccountViewModel)page.BindingContext).Member);
                await Until(() => Top is ProfileMenu && !Settings.IsMemberModified);
            }
            Assert.Equal("Ironwood^37", Settings.PW);
            // The kept password must not appear as plain text in the phone's settings file.
            Assert.DoesNotContain("Ironwood^37", File.ReadAllText(Path.Combine(StandIn.DataFolder, "settings.json")));
            // The old password must now fail with the incorrect-credentials message, and only the
            // last one signs in.
            await SignIn("mary@example.com", "Hope456!");
            await Until(() => Top.BindingContext is EmailLoginViewModel { IsBusy: false, ErrMsg: "The e-mail address or password is incorrect." });
            await SignIn("mary@example.com", "Ironwood^37");
            await Until(() => TabsLoaded);
        }

        [Fact]
        public async Task ProfileInformationShowsTheAnswersAndSavesThem()
        {
            var menu = await OpenProfileTab();
            var page = await Open<Profile>(menu, "Profile Information");
            var vm = (ProfileViewModel)page.BindingContext;
            await Until(() => !vm.IsBusy && vm.Connect != null);
            var screen = Screen.Texts(page);
            foreach (var text in new[] { "22 Elm St", "Springfield", "62704", "Nurse", "3/14/1985", "Lily", "Romans 15:13", "Favorite Bible verse" })
                Assert.Contains(text, screen);

            // a child is added at the top and the old one deleted; answers are typed in
            TestPhone.Tap(page, "Add Child");
            Assert.Equal(2, vm.Connect.Children.Count);
            var rows = vm.SlChild.Children.OfType<Grid>().ToList();
            ((Entry)((Frame)rows[0].Children[1]).Content).Text = "Sam";
            // The last StackLayout in the old child's row holds its Delete Child control.
            var delete = rows[1].Children.OfType<StackLayout>().Last();
            TestPhone.Tap(delete, "Delete Child");
            Assert.Equal(new[] { "Sam" }, vm.Connect.Children.Select(c => c.FirstName));
            Field(page, "Phone").Text = "217-555-0142";
            Field(page, "Occupation").Text = "Doctor";
            Field(page, "Birthday").Text = "4/1/1986";
            Field(page, "Favorite Bible verse").Text = "John 3:16";
            // Ticking Other makes its text box the entry bound to the Other item.
            TestPhone.Tap(page, "Other");
            OtherText(page).Text = "Gardening";
            // an unreachable server keeps the page open
            Settings.BaseURL = "http://127.0.0.1:9";
            // With the server unreachable, the save sets HasError and the page stays on top.
            vm.SaveCommand.Execute(vm.Connect);
            await Until(() => vm.HasError);
            Assert.Same(page, Top);
            Settings.BaseURL = Url;
            vm.SaveCommand.Execute(vm.Connect);
            await Until(() => Top is ProfileMenu && Store.Profiles["mg-mary"].Occupation == "Doctor");
            var saved = Store.Profiles["mg-mary"];
            Assert.Equal(("217-555-0142", "4/1/1986", "22 Elm St", "Sam"), (saved.Phone, saved.BirthDay, saved.Address.Adr1, saved.Children.Single().FirstName));
            // Answers are saved as items keyed by ID; the verse question is 108 and the Other
            // option 1073, which also keeps its typed text.
            Assert.Contains(saved.ConnectItemData, d => d.ID == "108" && d.Value == "John 3:16");
            Assert.Contains(saved.ConnectItemData, d => d.ID == "1073" && d.BoolValue && d.Value == "Gardening");

            // the next start shows what was saved
            Start(StandIn.DataFolder);
            await Until(() => TabsLoaded);
            page = await Open<Profile>(await ProfileTab(), "Profile Information");
            await Until(() => ((ProfileViewModel)page.BindingContext).Connect != null && !((ProfileViewModel)page.BindingContext).IsBusy);
            screen = Screen.Texts(page);
            foreach (var text in new[] { "217-555-0142", "Doctor", "4/1/1986", "Sam", "John 3:16" })
                Assert.Contains(text, screen);
            Assert.DoesNotContain("Lily", screen);
            // the saved "Other" text is in its box, and its edit is what the next save posts
            Assert.Equal("Gardening", OtherText(page).Text);
            OtherText(page).Text = "Birding";
            ((ProfileViewModel)page.BindingContext).SaveCommand.Execute(((ProfileViewModel)page.BindingContext).Connect);
            await Until(() => Top is ProfileMenu && Store.Profiles["mg-mary"].ConnectItemData.Any(d => d.ID == "1073" && d.Value == "Birding"));
        }

        [Fact]
        public async Task AMemberWithNoSavedProfileGetsTheChurchsQuestionsAndSavesANewOne()
        {
            // This account has no saved profile, so the page starts from the church's questions
            // with empty answers.
            var menu = await OpenProfileTab("adam@example.com", "Admin123!");
            var page = await Open<Profile>(menu, "Profile Information");
            var vm = (ProfileViewModel)page.BindingContext;
            await Until(() => !vm.IsBusy && vm.Connect != null);
            Assert.Contains("Please let us know about your children...", Screen.Texts(page));
            Assert.Null(Field(page, "Occupation").Text);

            Field(page, "Occupation").Text = "Pastor";
            vm.SaveCommand.Execute(vm.Connect);
            await Until(() => Store.Profiles.ContainsKey("mg-adam"));
            // The new profile's ID is the member key followed by _Profile, and it is stored under
            // the member's church group.
            Assert.Equal(("mg-adam_Profile", "cg-grace", "Pastor"), (Store.Profiles["mg-adam"].ID, Store.Profiles["mg-adam"].CG, Store.Profiles["mg-adam"].Occupation));
        }

        [Fact]
        public async Task NotificationPreferencesAreKeptAndSentAsTags()
        {
            var menu = await OpenProfileTab();
            // Clearing the tags first means any tag read later was sent by this test's save.
            Com.OneSignal.OneSignal.Current.Tags.Clear();
            var page = await Open<NotificationSettings>(menu, "Notification Preferences");
            var vm = (NotificationSettingsViewModel)page.BindingContext;
            var switches = TestPhone.Descendants(page).OfType<Switch>().ToList();
            Assert.Equal(3, switches.Count);
            // The three switches are, in order, church, event and prayer notifications.
            switches[0].IsToggled = true;
            switches[1].IsToggled = false;
            switches[2].IsToggled = true;
            vm.SaveCommand.Execute(vm.NotificationSettings);
            await Until(() => Top is ProfileMenu);
            Assert.Equal((true, false, true), (Settings.ChurchNotificationsYN, Settings.EventNotificationsYN, Settings.PrayerNotificationsYN));
            var tags = Com.OneSignal.OneSignal.Current.Tags;
            // Each choice goes out as a tag valued 1 or 0. SP stays 0 for this member whatever the
            // prayer switch is set to.
            Assert.Equal(("1", "0", "1", "0"), (tags["C"], tags["E"], tags["P"], tags["SP"]));

            // the page opens again with the kept choices
            page = await Open<NotificationSettings>(menu, "Notification Preferences");
            Assert.Equal(new[] { true, false, true }, TestPhone.Descendants(page).OfType<Switch>().Select(s => s.IsToggled));
        }

        [Fact]
        public async Task StaffGetStaffPrayersOnlyWithPrayerNotificationsOn()
        {
            var menu = await OpenProfileTab("adam@example.com", "Admin123!");
            // For this staff account, sign-in already sends SP as 1.
            Assert.Equal("1", Com.OneSignal.OneSignal.Current.Tags["SP"]);
            var page = await Open<NotificationSettings>(menu, "Notification Preferences");
            // Turning off the last switch, prayer notifications, must turn SP off too.
            TestPhone.Descendants(page).OfType<Switch>().Last().IsToggled = false;
            var vm = (NotificationSettingsViewModel)page.BindingContext;
            vm.SaveCommand.Execute(vm.NotificationSettings);
            await Until(() => Top is ProfileMenu);
            Assert.Equal("0", Com.OneSignal.OneSignal.Current.Tags["SP"]);

            // The Church tab's load on the next start keeps the member's choice.
            Start(StandIn.DataFolder);
            await Until(() => TabsLoaded);
            Assert.Equal("0", Com.OneSignal.OneSignal.Current.Tags["SP"]);
        }

        [Fact]
        public async Task HelpAndAboutOpenTheirPages()
        {
            var menu = await OpenProfileTab();
            // Cleared so the counts below reflect only calls made by this test.
            StandIn.DeviceCalls.Clear();
            var list = menu.FindByName<ListView>("ProfileMenuListView");
            list.SelectedItem = ((ProfileMenuViewModel)menu.BindingContext).ProfileMenu.MenuItems.First(m => m.Text == "Help");
            await Until(() => StandIn.DeviceCalls.Count == 1);
            Assert.StartsWith("browser: https://help.", StandIn.DeviceCalls[0]);

            var about = await Open<About>(menu, "About App");
            Assert.Contains("App Version", Screen.Texts(about));
            // Tapping the link text on About opens the support site in the browser.
            TestPhone.Tap(about, "help.notesapp.example");
            await Until(() => StandIn.DeviceCalls.Count == 2);
            Assert.Equal("browser: https://help.support.example", StandIn.DeviceCalls[1]);
        }

        [Fact]
        public async Task ChangingChurchUpdatesTheMemberAndTheChurchTab()
        {
            var menu = await OpenProfileTab();
            var page = await Open<ChurchSelectCriteria>(menu, "Church");
            page.FindByName<Entry>("churchCode").Text = "RCC";
            // The last Submit button on the page sends the church code.
            TestPhone.Descendants(page).OfType<Button>().Last(b => b.Text == "Submit").SendClicked();
            await Until(() => Top is ChurchMenu c && c.BindingContext is ChurchMenuViewModel { IsBusy: false } cm
                && cm.Church?.Name == "Riverside Community Church");
            // The new church group is saved both on the server's member record and in the phone's
            // ActiveCG.
            Assert.Equal("cg-river", Store.MemberByMG("mg-mary").CG);
            Assert.Equal("cg-river", Settings.ActiveCG);
            Assert.Contains(HeadlessPlatform.Dialogs, d => d.StartsWith("Home Church Updated: You have selected Riverside Community Church"));
        }

        // ---- helpers ----

        async Task<ProfileMenu> OpenProfileTab(string email = "mary@example.com", string password = "Grace123!")
        {
            // Signs in as the given account, by default the one whose picture and profile the
            // tests expect, then opens the tab.
            await StartSignedIn(email, password);
            return await ProfileTab();
        }

        async Task<ProfileMenu> ProfileTab()
        {
            var tabs = (TabbedPage)App.MainPage;
            // The third child of the tabbed main page is the Profile tab.
            tabs.CurrentPage = tabs.Children[2];
            await Until(() => Top is ProfileMenu p && ((ProfileMenuViewModel)p.BindingContext).ProfileMenu != null);
            return (ProfileMenu)Top;
        }

        async Task<T> Open<T>(ProfileMenu menu, string entry) where T : Page
        {
            var list = menu.FindByName<ListView>("ProfileMenuListView");
            list.SelectedItem = ((ProfileMenuViewModel)menu.BindingContext).ProfileMenu.MenuItems.First(m => m.Text == entry);
            await Until(() => Top is T);
            return (T)Top;
        }

        /// <summary>The entry of the profile question with this label (the last one: children rows come first).</summary>
        static Entry Field(Page page, string label)
        {
            // The label's parent is the question's row, and the row's first Entry is its answer
            // box.
            var row = TestPhone.Descendants(page).OfType<Label>().Last(l => l.Text == label).Parent;
            return TestPhone.Descendants(row).OfType<Entry>().First();
        }

        /// <summary>
        /// Found by binding context, not by label, because the Other box is bound to the option
        /// item with ID 1073.
        /// </summary>
        static Entry OtherText(Page page) => TestPhone.Descendants(page).OfType<Entry>().Single(e => e.BindingContext is Models.ConnectItem { ID: "1073" });

        static void ChangePassword(Page page, string current, string password)
        {
            // The page's first three password entries are the current password, the new one and
            // its confirmation.
            var entries = TestPhone.Descendants(page).OfType<Entry>().Where(e => e.IsPassword).ToList();
            (entries[0].Text, entries[1].Text, entries[2].Text) = (current ?? entries[0].Text, password, password);
        }

        static string ShownPicture(ProfileMenu menu) =>
            ((UriImageSource)menu.FindByName<CircleImage>("ImgCircle").Source).Uri.ToString();

        static void TapPicture(ProfileMenu menu)
        {
            var img = menu.FindByName<CircleImage>("ImgCircle");
            // Fires the picture's first tap recognizer directly, as a user's tap would.
            img.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(img);
        }

    }
}
