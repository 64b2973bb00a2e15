/*
 * Renders CustomBorderlessEntry entries on Android as native text fields with no background
 * drawable and in the Lato-Regular font from the app's assets.
 */
using Android.Graphics;
using CalvaNo.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CalvaNo.Helpers.CustomBorderlessEntry), typeof(CustomBorderlessEntryRenderer))]
namespace CalvaNo.Droid.CustomRenderers
{
    internal class CustomBorderlessEntryRenderer : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // The background is cleared only on first attach, while the typeface below is set on
            // every element change.
            if (e.OldElement == null)
            {
                Control.Background = null;
            }

            Control.Typeface = Typeface.CreateFromAsset(Forms.Context.Assets, "Lato-Regular.ttf");
        }
    }
}
