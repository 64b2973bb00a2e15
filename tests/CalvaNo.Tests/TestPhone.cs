using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CalvaNo.Host;
using CalvaNo.Server;
using CalvaNo.Stubs;
using Microsoft.AspNetCore.Builder;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CalvaNo.Tests
{
    /// <summary>A test on the headless phone against a fresh server stand-in (in this process, on a free port).</summary>
    public abstract class PhoneTest : IAsyncLifetime
    {
        protected WebApplication Server;
        protected Store Store => ServerApp.StoreOf(Server);
        protected string Url => ServerApp.BaseUrl(Server);
        protected App App;

        public async Task InitializeAsync()
        {
            HeadlessPlatform.Dialogs.Clear();
            HeadlessPlatform.AnswerAlert = a => a.Accept != null;
            HeadlessPlatform.AnswerActionSheet = a => a.Cancel;
            PhoneSettings.SignInAs = null;
            PhoneSettings.PickImagePath = null;
            Plugin.Connectivity.CrossConnectivity.Current.IsConnected = true;
            Plugin.Permissions.CrossPermissions.Current.LocationStatus = Plugin.Permissions.Abstractions.PermissionStatus.Granted;
            Server = await ServerApp.StartAsync();
        }

        public async Task DisposeAsync()
        {
            // The app's pages load in async void methods: let them finish before the server goes.
            await TestPhone.Until(() => App == null || !(Top?.BindingContext is ViewModels.BaseViewModel vm && vm.IsBusy), 10).ContinueWith(_ => { });
            await Task.Delay(200);
            await Server.StopAsync();
            await Server.DisposeAsync();
        }

        /// <summary>Starts the app as the host's start does; a new data folder unless one is given.</summary>
        protected App Start(string dataFolder = null) => App = TestPhone.Start(Url, dataFolder);

        /// <summary>Signs in with e-mail and password through Setup, then starts the app again on the same data folder.</summary>
        protected async Task<App> StartSignedIn(string email = "mary@example.com", string password = "Grace123!")
        {
            await SignIn(email, password);
            await Until(() => TabsLoaded);
            Start(StandIn.DataFolder);
            await Until(() => TabsLoaded);
            return App;
        }

        /// <summary>Starts the app on a new data folder and taps Sign In with this e-mail and password.</summary>
        protected async Task SignIn(string email, string password)
        {
            await EnterEmail(email);
            await Until(() => Top is Views.EmailSignIn);
            TestPhone.Enter(Top, "Password", password);
            TestPhone.Tap(Top, "Sign In");
        }

        /// <summary>New data folder: Setup → "Continue with Email" → EmailDlg with this e-mail, which opens the page the server's answer chooses.</summary>
        protected async Task EnterEmail(string email)
        {
            Start();
            TestPhone.Tap(Top, "Continue with Email");
            await Until(() => Top is Views.EmailDlg);
            TestPhone.Enter(Top, "Email", email);
            TestPhone.Tap(Top, "Continue with Email");
        }

        /// <summary>The Church tab shows, with its church loaded (the tab's loading is done, not only not yet begun).</summary>
        protected bool TabsLoaded => Top is Views.ChurchMenu { BindingContext: ViewModels.ChurchMenuViewModel { IsBusy: false, Church.Name: not null } };

        /// <summary>Waits until the app has done what the test waits for; on time-out, says what the screen shows.</summary>
        protected async Task Until(Func<bool> done, double seconds = 20)
        {
            try { await TestPhone.Until(done, seconds); }
            catch (TimeoutException)
            {
                throw new TimeoutException("the app did not get there; the screen shows: " + string.Join(" | ", Screen.Read(App))
                    + "; dialogs: " + string.Join(" | ", HeadlessPlatform.Dialogs));
            }
        }

        /// <summary>The page the user sees.</summary>
        protected Page Top => HeadlessPlatform.Top(App);
    }

    /// <summary>Starts the app on the headless phone and acts on its pages as a user would.</summary>
    static class TestPhone
    {
        public static App Start(string serverUrl = "http://127.0.0.1:9", string dataFolder = null)
        {
            // A new process would start with no open database: drop the previous test's connections.
            foreach (var field in new[] { "localAsyncDB", "localDB" })
                typeof(App).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            StandIn.DataFolder = dataFolder ?? Directory.CreateTempSubdirectory("calvano").FullName;
            HeadlessPlatform.Init();
            HeadlessPlatform.PointAt(serverUrl);
            var app = new App();
            HeadlessPlatform.Start(app);
            return app;
        }

        /// <summary>Waits until the app has done what the test waits for.</summary>
        public static async Task Until(Func<bool> done, double seconds = 20)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("the app did not get there");
                await Task.Delay(50);
            }
        }

        /// <summary>The visible element showing this text (a label, button or entry placeholder).</summary>
        public static View Find(Element root, string text) =>
            Visible(root).OfType<View>().FirstOrDefault(v => v switch
            {
                Label l => l.Text == text,
                Button b => b.Text == text,
                Entry e => e.Placeholder == text,
                Editor e => e.Placeholder == text,
                _ => false,
            }) ?? throw new InvalidOperationException($"'{text}' is not on the screen");

        /// <summary>Taps the element showing this text: a button, or the nearest view with a tap gesture.</summary>
        public static void Tap(Element root, string text)
        {
            for (Element e = Find(root, text); e != null; e = e.Parent)
            {
                if (e is Button b) { b.SendClicked(); return; }
                if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer t)
                {
                    t.SendTapped(v);
                    return;
                }
            }
            throw new InvalidOperationException($"'{text}' cannot be tapped");
        }

        /// <summary>Types into the entry or editor with this placeholder.</summary>
        public static void Enter(Element root, string placeholder, string text) => ((InputView)Find(root, placeholder)).Text = text;

        /// <summary>Every element under this one (logical children, depth first).</summary>
        public static System.Collections.Generic.IEnumerable<Element> Descendants(Element e) =>
            ((IElementController)e).LogicalChildren.SelectMany(c => Descendants(c).Prepend(c));

        /// <summary>A real picture file for the photo picker.</summary>
        public static string Picture(int width, int height)
        {
            var path = Path.Combine(StandIn.DataFolder, "picked.png");
            using var bitmap = new SkiaSharp.SKBitmap(width, height);
            bitmap.Erase(SkiaSharp.SKColors.SteelBlue);
            using var data = SkiaSharp.SKImage.FromBitmap(bitmap).Encode(SkiaSharp.SKEncodedImageFormat.Png, 100);
            File.WriteAllBytes(path, data.ToArray());
            return path;
        }

        static System.Collections.Generic.IEnumerable<Element> Visible(Element e)
        {
            if (e is VisualElement v && !v.IsVisible)
                yield break;
            yield return e;
            foreach (var child in ((IElementController)e).LogicalChildren)
                foreach (var x in Visible(child))
                    yield return x;
        }
    }
}
