// Stand-in for the phone's Xamarin.Forms platform: a headless platform that lets the shared app run
// in a console process. It does what a renderer would (enables pages, raises Appearing and
// Disappearing), answers the app's dialogs and prints them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CalvaNo.Services;
using CalvaNo.Services.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CalvaNo.Host
{
    public static class HeadlessPlatform
    {
        static bool _initialized;

        /// <summary>Every dialog the app raised, as printed.</summary>
        public static List<string> Dialogs { get; } = new List<string>();

        /// <summary>How alerts are answered (default: accept).</summary>
        public static Func<AlertArguments, bool> AnswerAlert { get; set; } = a => a.Accept != null;

        /// <summary>How action sheets are answered (default: cancel).</summary>
        public static Func<ActionSheetArguments, string> AnswerActionSheet { get; set; } = a => a.Cancel;

        /// <summary>Prepares Xamarin.Forms and registers the phone's services; call once before new App().</summary>
        public static void Init()
        {
            if (_initialized)
                return;
            _initialized = true;
            Device.PlatformServices = new PlatformServices();
            // Screen size and scale are fixed at a 1080 by 1920 phone at factor 3, whereas on a
            // device they come from the display.
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<ILocalDBHelper, LocalDBHelper>();
            DependencyService.Register<IOAuthApple, OAuthAppleWebService>();
            DependencyService.Register<IOAuthFaceBook, FaceBookSignIn>();
            DependencyService.Register<IOAuthGoogle, GoogleSignIn>();
            DependencyService.Register<IImageHandler, ImageHandler>();

            var owner = Dialogs; // a live owner: MessagingCenter holds subscribers weakly, and a collected one gets nothing
            MessagingCenter.Subscribe<Page, AlertArguments>(owner, Page.AlertSignalName, (p, a) =>
            {
                var answer = AnswerAlert(a);
                Print("alert", $"{a.Title}: {a.Message} [{string.Join("/", new[] { a.Accept, a.Cancel }.Where(s => s != null))}] -> {(answer ? a.Accept ?? "OK" : a.Cancel)}");
                a.SetResult(answer);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(owner, Page.ActionSheetSignalName, (p, a) =>
            {
                var answer = AnswerActionSheet(a);
                Print("action sheet", $"{a.Title} [{string.Join("/", a.Buttons.Concat(new[] { a.Destruction, a.Cancel }).Where(s => s != null))}] -> {answer}");
                a.SetResult(answer);
            });
        }

        /// <summary>Points the app's settings at the server stand-in: its API and its blob paths.</summary>
        public static void PointAt(string serverUrl)
        {
            var url = serverUrl.TrimEnd('/');
            Helpers.Settings.BaseURL = url;
            Helpers.Settings.StorageProfPicBaseURL = url + "/blobs/profilepictures/";
            Helpers.Settings.StorageAnnouncementImgBaseURL = url + "/blobs/announcements/";
            // App() cuts StorageProfPicBaseURL off ImgURL, so the picture URL must sit under it.
            var name = Helpers.Settings.ImgName.Length > 0 ? Helpers.Settings.ImgName : Helpers.Settings.StorageDefaultProfPic;
            Helpers.Settings.ImgURL = Helpers.Settings.StorageProfPicBaseURL + name;
        }

        static void Print(string kind, string text)
        {
            lock (Dialogs) Dialogs.Add(text);
            Console.WriteLine($"[{kind}] {text}");
        }

        /// <summary>Starts the app as a renderer would: enables its pages and raises start and appearing.</summary>
        public static void Start(Application app)
        {
            app.DescendantAdded += (s, e) => Wire(e.Element);
            app.ModalPushing += (s, e) => Enable(e.Modal);
            app.ModalPushed += (s, e) => { Top(app, skip: e.Modal)?.SendDisappearing(); e.Modal.SendAppearing(); };
            app.ModalPopped += (s, e) => { e.Modal.SendDisappearing(); Top(app)?.SendAppearing(); };
            app.PropertyChanging += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) app.MainPage?.SendDisappearing(); };
            app.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName != nameof(Application.MainPage) || app.MainPage == null) return;
                WireTree(app.MainPage);
                app.MainPage.SendAppearing();
            };
            WireTree(app.MainPage);
            typeof(Application).GetMethod("SendStart", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(app, null);
            app.MainPage.SendAppearing();
        }

        /// <summary>The page the user sees: the top modal page, else the current page of the main page.</summary>
        public static Page Top(Application app, Page skip = null)
        {
            var modal = app.MainPage?.Navigation.ModalStack.LastOrDefault(p => p != skip);
            return Current(modal ?? app.MainPage);
        }

        static Page Current(Page page) => page switch
        {
            NavigationPage n => Current(n.CurrentPage),
            TabbedPage t => Current(t.CurrentPage),
            _ => page,
        };

        static void WireTree(Element e)
        {
            Wire(e);
            foreach (var child in ((IElementController)e).LogicalChildren)
                WireTree(child);
        }

        static void Wire(Element e)
        {
            if (e is VisualElement v)
                Enable(v);
            if (e is NavigationPage nav && !nav.IsSet(WiredProperty))
            {
                nav.SetValue(WiredProperty, true);
                nav.Pushed += (s, a) => { Previous(nav)?.SendDisappearing(); a.Page.SendAppearing(); };
                nav.Popped += (s, a) => { a.Page.SendDisappearing(); nav.CurrentPage.SendAppearing(); };
                nav.PoppedToRoot += (s, a) => nav.CurrentPage.SendAppearing();
            }
            if (e is TabbedPage tabs && !tabs.IsSet(WiredProperty))
            {
                tabs.SetValue(WiredProperty, true);
                tabs.PropertyChanging += (s, a) => { if (a.PropertyName == nameof(TabbedPage.CurrentPage)) tabs.CurrentPage?.SendDisappearing(); };
                tabs.CurrentPageChanged += (s, a) => tabs.CurrentPage?.SendAppearing();
            }
        }

        static Page Previous(NavigationPage nav)
        {
            var stack = nav.Navigation.NavigationStack;
            return stack.Count > 1 ? stack[stack.Count - 2] : null;
        }

        static void Enable(VisualElement v)
        {
            v.IsPlatformEnabled = true;
            foreach (var child in ((IElementController)v).LogicalChildren.OfType<VisualElement>())
                Enable(child);
        }

        static readonly BindableProperty WiredProperty = BindableProperty.CreateAttached("Wired", typeof(bool), typeof(HeadlessPlatform), false);

        class PhoneInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        class SystemResources : ISystemResourcesProvider
        {
            /// <summary>
            /// An empty dictionary, so the device styles a platform supplies, such as
            /// Device.Styles.BodyStyle, are not found here.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class PhoneTicker : Ticker
        {
            Timer _timer;
            protected override void EnableTimer() => _timer = new Timer(_ => SendSignals(), null, 16, 16);
            protected override void DisableTimer() => _timer?.Dispose();
        }

        class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => false;
            /// <summary>
            /// The theme is always Light, whatever the device's setting, and
            /// BeginInvokeOnMainThread runs each action at once on the calling thread instead of
            /// queuing it on a UI thread.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;
            public void BeginInvokeOnMainThread(Action action) => action();
            public Ticker CreateTicker() => new PhoneTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Large => 22, NamedSize.Title => 24,
                NamedSize.Header => 28, NamedSize.Subtitle => 16, NamedSize.Caption => 12, _ => 18,
            };
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new System.Net.Http.HttpClient().GetStreamAsync(uri, cancellationToken);
            public IIsolatedStorageFile GetUserStoreForApplication() => new Store();
            /// <summary>
            /// Opening a link only prints it; no browser is started.
            /// </summary>
            public void OpenUriAction(Uri uri) => Console.WriteLine("[device] open " + uri);
            /// <summary>
            /// Timer callbacks run on thread-pool threads after each delay, whereas
            /// Device.StartTimer on a phone runs them on the UI thread; the callback is rerun for
            /// as long as it returns true.
            /// </summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback) =>
                Task.Run(async () => { do await Task.Delay(interval); while (callback()); });
            public void QuitApplication() { }
            /// <summary>
            /// Every view measures 100 by 40 whatever its content or constraints, unlike a
            /// renderer, which measures the native control.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));
        }

        /// <summary>Image cache store in the data folder.</summary>
        class Store : IIsolatedStorageFile
        {
            static string Full(string path) => Path.Combine(Stubs.StandIn.DataFolder, "store", path);
            public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
                return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
            }
        }
    }
}
