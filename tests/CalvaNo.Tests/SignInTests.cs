/*
 * Drives the headless app through a new user's sign-in paths against the in-process test server,
 * and checks both what the phone keeps (Settings, local SQLite tables, files in the data folder)
 * and what the server's Store records. Each test starts from a fresh data folder, either through
 * Start or through the helpers at the bottom. SignInPage and CreateAccountPage go through
 * EnterEmail and wait for whichever page the server's answer opened. NewAccount fills the whole
 * create-account form and ends on church selection. Because pages load asynchronously after a tap,
 * every wait goes through Until.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CalvaNo.Helpers;
using CalvaNo.Host;
using CalvaNo.Models;
using CalvaNo.Services;
using CalvaNo.Stubs;
using CalvaNo.ViewModels;
using CalvaNo.Views;
using Xamarin.Forms;
using Xunit;

namespace CalvaNo.Tests
{
    /// <summary>A new user's jobs: e-mail and social sign-in, new account, forgotten password, church choice.</summary>
    public class SignInTests : PhoneTest
    {
        [Fact]
        public async Task EmailSignInBringsTheMemberTheChurchAndTheNotes()
        {
            // The server must already know this address, because the helper waits for EmailSignIn
            // rather than EmailCreateAccount.
            await SignInPage("mary@example.com");
            TestPhone.Enter(Top, "Password", "Grace123!");
            TestPhone.Tap(Top, "Sign In");
            await Until(() => TabsLoaded);

            // Top is the Church tab page, and the MainPage that hosts the tabs sits two parents
            // above it.
            Assert.IsType<MainPage>(Top.Parent.Parent);
            Assert.Equal(("mg-mary", "cg-grace", "Mary", "Grace Hill Fellowship"), (Settings.MG, Settings.ActiveCG, Settings.FirstName, Settings.CName));
            Assert.True(File.Exists(Path.Combine(StandIn.DataFolder, "ghf-logo.jpg")));
            var features = await App.LocalAsyncDB.Table<Feature>().ToListAsync();
            Assert.Equal(10, features.Count);
            // Each Feature row names an image file that must have been downloaded into the data
            // folder; the file name is passed as the failure message.
            Assert.All(features, f => Assert.True(File.Exists(Path.Combine(StandIn.DataFolder, f.ImgName)), f.ImgName));
            var sermons = await App.LocalAsyncDB.Table<SQLiteSermon>().ToListAsync();
            Assert.Contains(sermons, s => s.ID == 101 && s.Title == "Rooted in Hope");
            // Greater than zero rather than an exact count: the test only checks that notes for
            // sermon 101 came down with it.
            Assert.True(await App.LocalAsyncDB.Table<NoteFragment>().Where(f => f.SermonID == 101).CountAsync() > 0);

            // the next start shows the tabs
            Start(StandIn.DataFolder);
            // Starting again on the same data folder keeps the stored settings and database, so
            // the app goes straight to the tabs instead of Setup.
            await Until(() => TabsLoaded);
            // Only the first two screen lines are compared: the page name and the tab titles.
            Assert.Equal(new[] { "page: ChurchMenu", "tabs: Church, Notes, Profile" }, Screen.Read(App).Take(2));
        }

        [Fact]
        public async Task EmailSignInShowsTheServersMessageOrTheMissingPassword()
        {
            await SignInPage("mary@example.com");
            var vm = (EmailLoginViewModel)Top.BindingContext;

            // The empty password is rejected on the phone without a server call, so ErrMsg and
            // IsBusy can be checked right after the tap, with no wait.
            TestPhone.Tap(Top, "Sign In");
            Assert.Equal("Password is required", vm.ErrMsg);
            Assert.False(vm.IsBusy);

            TestPhone.Enter(Top, "Password", "wrong");
            TestPhone.Tap(Top, "Sign In");
            // The wait needs both conditions: ErrMsg must move off the local message and IsBusy
            // must be false, which together mean the server round trip has finished.
            await Until(() => vm.ErrMsg != "Password is required" && !vm.IsBusy);

            Assert.Equal("The e-mail address or password is incorrect.", vm.ErrMsg);
            Assert.Contains(vm.ErrMsg, Screen.Read(App));
            Assert.IsType<EmailSignIn>(Top);
            // An empty MG means nobody was signed in after the failure.
            Assert.Equal("", Settings.MG);
        }

        [Fact]
        public async Task NewAccountCreatesTheMemberAndOpensChurchChoice()
        {
            // NewAccount ends on ChurchSelectCriteria and returns the form's view model, whose
            // ErrMsg must be empty after a successful create.
            var vm = await NewAccount("new@example.com");

            var member = Store.MemberByEmail("new@example.com");
            Assert.NotNull(member);
            // The Store keeps the password exactly as it was entered, so it can be compared
            // directly.
            Assert.Equal(("Nora", "New", "Secret1!"), (member.FirstName, member.LastName, member.PW));
            Assert.Equal(member.MG, Settings.MG);
            // The church-selection view model records AccountSetup as the page that opened it.
            Assert.Equal("AccountSetup", ((ChurchSelectCriteriaViewModel)Top.BindingContext).Caller);
            Assert.Equal("", vm.ErrMsg);
        }

        [Fact]
        public async Task NewAccountFormNamesWhatIsMissingOrWrong()
        {
            await CreateAccountPage("new@example.com");
            var vm = (EmailLoginViewModel)Top.BindingContext;
            TestPhone.Enter(Top, "Last Name", "New");
            TestPhone.Enter(Top, "Password", "Secret1!");
            TestPhone.Enter(Top, "Confirm", "Secret2!");

            // No first name is entered, so this tap stops at the first problem. Each later tap
            // fixes one field and exposes the next problem: the password mismatch, then the terms
            // agreement. Validation is synchronous, so ErrMsg is checked straight after each tap.
            TestPhone.Tap(Top, "Create Account");
            Assert.Equal("First Name is required", vm.ErrMsg);

            TestPhone.Enter(Top, "First Name", "Nora");
            TestPhone.Tap(Top, "Create Account");
            Assert.Equal("Password and Confirm do not match", vm.ErrMsg);

            TestPhone.Enter(Top, "Confirm", "Secret1!");
            TestPhone.Tap(Top, "Create Account");
            Assert.Equal("Please agree to the terms and conditions and privacy policy", vm.ErrMsg);

            // The pause lets any stray async work navigate or post. Afterwards the page must still
            // be the form, and the server must have no member for the address.
            await Task.Delay(300);
            Assert.IsType<EmailCreateAccount>(Top);
            Assert.Null(Store.MemberByEmail("new@example.com"));
        }

        [Fact]
        public async Task ForgotPasswordRecordsAResetRequestForTheEmail()
        {
            await SignInPage("mary@example.com");
            TestPhone.Tap(Top, "Forgot Password");
            await Until(() => Top is ForgotPassword);
            var page = Top;
            // The reset page has a single Entry, and it carries over the address typed earlier.
            var email = TestPhone.Descendants(page).OfType<Entry>().Single();
            Assert.Equal("mary@example.com", email.Text);

            email.Text = "";
            TestPhone.Tap(page, "Submit");
            // The required-field message is read from the page's text rather than from a view
            // model.
            Assert.Contains("Email is required", Screen.Texts(page));

            email.Text = "mary@example.com";
            TestPhone.Tap(page, "Submit");
            await Until(() => Top is EmailSignIn);

            // Store.Emails records each outgoing mail by kind and recipient.
            // HeadlessPlatform.Dialogs captures the confirmation alert the phone showed.
            Assert.Contains(Store.Emails, e => e.Kind == "PasswordReset" && e.To == "mary@example.com");
            Assert.Contains(HeadlessPlatform.Dialogs, d => d.StartsWith("Attention: An email with a reset password link has been sent to you."));

            // an address with a plus sign reaches the server as typed
            lock (Store) Store.MemberByEmail("mary@example.com").Email = "mary+church@example.com";
            // The member's stored address is changed under the Store lock, so the second round
            // uses an address with a plus sign. The reset mail must go to exactly that address, so
            // the plus is not rewritten on the way to the server.
            await SignInPage("mary+church@example.com");
            TestPhone.Tap(Top, "Forgot Password");
            await Until(() => Top is ForgotPassword);
            TestPhone.Tap(Top, "Submit");
            await Until(() => Top is EmailSignIn);
            Assert.Contains(Store.Emails, e => e.Kind == "PasswordReset" && e.To == "mary+church@example.com");
        }

        [Fact]
        public async Task FacebookWithAKnownEmailSignsIn()
        {
            Start();
            // PhoneSettings.SignInAs is the user that the headless social sign-in returns. With an
            // e-mail the server already knows, the tap leads straight to the loaded tabs.
            PhoneSettings.SignInAs = new OAuthUser { FirstName = "Mary", LastName = "Miller", Email = "mary@example.com" };
            TestPhone.Tap(Top, "Continue with Facebook");
            await Until(() => TabsLoaded);

            Assert.Equal(("mg-mary", "cg-grace"), (Settings.MG, Settings.ActiveCG));
            Assert.Equal(10, await App.LocalAsyncDB.Table<Feature>().CountAsync());
        }

        [Fact]
        public async Task GoogleWithAnUnknownEmailCreatesTheAccountAndOpensChurchChoice()
        {
            Start();
            PhoneSettings.SignInAs = new OAuthUser { FirstName = "Gil", LastName = "Green", Email = "gil@example.com" };
            TestPhone.Tap(Top, "Continue with Google");
            await Until(() => Top is ChurchSelectCriteria);

            var member = Store.MemberByEmail("gil@example.com");
            // An unknown e-mail makes the server create the member; the test pins AuthMethod to 2
            // for this path.
            Assert.Equal(("Gil", "Green", 2), (member.FirstName, member.LastName, member.AuthMethod));
            Assert.Equal(member.MG, Settings.MG);
        }

        [Fact]
        public async Task CancelledSocialSignInLeavesSetupAsItWas()
        {
            Start();
            var before = Screen.Read(App);

            // SignInAs is still null from InitializeAsync, so neither tap gets a user back. After
            // the pause, the screen reading must match the one taken before, busy must be cleared
            // and no member must be set.
            TestPhone.Tap(Top, "Continue with Facebook");
            TestPhone.Tap(Top, "Continue with Google");
            await Task.Delay(300);

            Assert.Equal(before, Screen.Read(App));
            Assert.False(((SetupViewModel)Top.BindingContext).IsBusy);
            Assert.Equal("", Settings.MG);
        }

        [Fact]
        public async Task ChurchCodeAdoptsTheChurchAndOpensTheTabs()
        {
            await NewAccount("new@example.com");
            var vm = (ChurchSelectCriteriaViewModel)Top.BindingContext;

            // Submit types into the named entry and presses its button. An unknown code ends with
            // HasError set and the "Invalid church code" message shown.
            Submit("churchCode", "ZZZ");
            await Until(() => vm.HasError && !vm.IsBusy);
            Assert.Equal("Invalid church code", vm.ErrMsg);

            Submit("churchCode", "ghf");
            await Until(() => TabsLoaded);

            // Adopting the church sets the member's CG on the server, adds a mailing-list entry
            // with the church's name, shows the completion dialog and sets ActiveCG on the phone.
            Assert.Equal("cg-grace", Store.MemberByEmail("new@example.com").CG);
            Assert.Contains(Store.MailList, e => e.Email == "new@example.com" && e.CG == "cg-grace" && e.ChurchName == "Grace Hill Fellowship");
            Assert.Contains(HeadlessPlatform.Dialogs, d => d.StartsWith("Account Setup Completed: You have selected Grace Hill Fellowship"));
            Assert.Equal("cg-grace", Settings.ActiveCG);
        }

        [Fact]
        public async Task ZipCodeListsTheChurchesThereAndOneIsChosen()
        {
            await NewAccount("new@example.com");
            var vm = (ChurchSelectCriteriaViewModel)Top.BindingContext;
            Submit("zipCode", "99999");
            await Until(() => vm.HasError && !vm.IsBusy);
            // A zip code with no churches keeps the criteria page and shows the message.
            Assert.Equal("No churches available for this zip code...", vm.ErrMsg);
            Assert.IsType<ChurchSelectCriteria>(Top);

            // This zip code has exactly one church in the server's data, so the menu shows
            // Riverside and not Grace Hill, and Single can pick it.
            Submit("zipCode", "62523");
            await Until(() => Top is ChurchSelectMenu);
            var menu = (ChurchSelectMenu)Top;
            Assert.Contains("Riverside Community Church", Screen.Read(App));
            Assert.DoesNotContain("Grace Hill Fellowship", Screen.Read(App));

            var list = menu.FindByName<ListView>("ChurchSelectMenuListView");
            // Setting SelectedItem on the named ListView plays the user's tap on the row; the
            // selection alone carries the app through to the tabs.
            list.SelectedItem = ((ChurchSelectMenuViewModel)menu.BindingContext).Churches.Single();
            await Until(() => TabsLoaded);

            Assert.Equal("cg-river", Store.MemberByEmail("new@example.com").CG);
            Assert.Contains(Store.MailList, e => e.Email == "new@example.com" && e.CG == "cg-river");
            Assert.Equal(("cg-river", "Riverside Community Church"), (Settings.ActiveCG, Settings.CName));
        }

        [Fact]
        public async Task LocationListsTheChurchesWithin50MilesWithTheirDistance()
        {
            await NewAccount("new@example.com");
            var vm = (ChurchSelectCriteriaViewModel)Top.BindingContext;
            // a phone that cannot tell where it is says so
            TestPhone.Tap(Top, "Next");
            await Until(() => vm.HasError && !vm.IsBusy);
            Assert.Equal("Your location is not available...", vm.ErrMsg);
            // The finally block puts Geolocation.Current back to null, so the fixed location
            // cannot reach later tests running in the same process.
            try
            {
                // East of Decatur: Riverside is about 29 miles away, Grace Hill about 66.
                Xamarin.Essentials.Geolocation.Current = new Xamarin.Essentials.Location(39.85, -88.40);

                TestPhone.Tap(Top, "Next");
                await Until(() => Top is ChurchSelectMenu);

                // Single shows that only the church within 50 miles is listed, and the 66-mile one
                // is left out.
                var church = ((ChurchSelectMenuViewModel)Top.BindingContext).Churches.Single();
                Assert.Equal("cg-river", church.CG);
                // The range around the roughly 29 miles allows for how the distance is computed
                // and rounded.
                Assert.InRange(church.Miles, 28m, 31m);
                // MilesToChurch is the display text of the distance and must appear on screen.
                Assert.Contains(church.MilesToChurch, Screen.Read(App));
            }
            finally { Xamarin.Essentials.Geolocation.Current = null; }
        }

        [Fact]
        public async Task ARefusedLocationIsExplainedAndListsNoChurches()
        {
            await NewAccount("new@example.com");
            Plugin.Permissions.CrossPermissions.Current.LocationStatus = Plugin.Permissions.Abstractions.PermissionStatus.Denied;
            // With the permission denied and AnswerAlert returning false, the user declines the
            // permission alert. The test waits until that alert is recorded, then checks after a
            // pause that the page stayed and busy was cleared.
            HeadlessPlatform.AnswerAlert = a => false;

            TestPhone.Tap(Top, "Next");
            await Until(() => HeadlessPlatform.Dialogs.Any(d => d.StartsWith("Location Permission Required: You must allow the application to access your location")));
            await Task.Delay(300);
            Assert.IsType<ChurchSelectCriteria>(Top);
            Assert.False(((ChurchSelectCriteriaViewModel)Top.BindingContext).IsBusy);
        }

        async Task SignInPage(string email)
        {
            await EnterEmail(email);
            await Until(() => Top is EmailSignIn);
        }

        async Task CreateAccountPage(string email)
        {
            await EnterEmail(email);
            await Until(() => Top is EmailCreateAccount);
        }

        /// <summary>Types into ChurchSelectCriteria's entry of this name and taps the Submit button beside it.</summary>
        void Submit(string entryName, string text)
        {
            // The entry's parent's parent must be a Grid holding exactly one Button; Single throws
            // otherwise.
            var entry = Top.FindByName<Entry>(entryName);
            entry.Text = text;
            ((Grid)entry.Parent.Parent).Children.OfType<Button>().Single().SendClicked();
        }

        /// <summary>Fills EmailCreateAccount completely and creates the account; ends on ChurchSelectCriteria.</summary>
        async Task<EmailLoginViewModel> NewAccount(string email)
        {
            await CreateAccountPage(email);
            var vm = (EmailLoginViewModel)Top.BindingContext;
            TestPhone.Enter(Top, "First Name", "Nora");
            TestPhone.Enter(Top, "Last Name", "New");
            // Enter matches the placeholder exactly, format hint included.
            TestPhone.Enter(Top, "Phone (999) 999-9999", "217-555-0199");
            TestPhone.Enter(Top, "Password", "Secret1!");
            TestPhone.Enter(Top, "Confirm", "Secret1!");
            // The form test skips this tap and stops at the terms-and-conditions message; here the
            // tap comes before Create Account.
            TestPhone.Tap(Top, "\uf096");
            TestPhone.Tap(Top, "Create Account");
            await Until(() => Top is ChurchSelectCriteria);
            return vm;
        }
    }
}
