/*
 * Renders CustomEntry entries on Android with a transparent background and the Lato-Regular font
 * from the app's assets, both set on every element change, the first attach included.
 */
using Android.Graphics;
using CalvaNo.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(CalvaNo.Helpers.CustomEntry), typeof(CustomEntryRenderer))]
namespace CalvaNo.Droid.CustomRenderers
{
    public class CustomEntryRenderer : EntryRenderer
    {
        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);
            Control?.SetBackgroundColor(Color.Transparent);
            // The font is loaded from assets again on each call.
            Control.Typeface = Typeface.CreateFromAsset(Forms.Context.Assets, "Lato-Regular.ttf");
        }
    }
}
