using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

// Setup's DependencyService.Get<IOAuthApple>() needs the shared Apple sign-in service.
[assembly: Dependency(typeof(CalvaNo.Services.OAuthAppleWebService))]
// Facebook and Google sign-in are stand-ins (stubs/Android); pictures go through Services/ImageHandler.
[assembly: Dependency(typeof(CalvaNo.Droid.Stubs.FaceBookSignIn))]
[assembly: Dependency(typeof(CalvaNo.Droid.Stubs.GoogleSignIn))]
[assembly: Dependency(typeof(CalvaNo.Droid.Services.ImageHandler))]
// The icon font families of Styles/AppStyles.xaml, embedded from Assets/ (Font Awesome Free 5).
[assembly: ExportFont("fa-solid-900.ttf", Alias = "FontAwesomeSolid")]
[assembly: ExportFont("fa-regular-400.ttf", Alias = "FontAwesomeRegular")]
namespace CalvaNo.Droid
{
    [Activity(Label = "CalvaNo", Theme = "@style/MainTheme", MainLauncher = true, Exported = true,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Xamarin.Essentials.Platform.Init(this, bundle);
            global::Xamarin.Forms.Forms.Init(this, bundle);
            ImageCircle.Forms.Plugin.Droid.ImageCircleRenderer.Init();
            LoadApplication(new App());
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Essentials answers its own requests; Plugin.Permissions answers the location request
            // of ChurchSelectCriteria.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
