/*
 * Renders FontAwesomeIcon labels on Android in the FontAwesome font from the app's assets, so icon
 * characters in the label text draw as icons.
 */
using Android.Graphics;
using CalvaNo.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Label = Xamarin.Forms.Label;

[assembly: ExportRenderer(typeof(CalvaNo.Helpers.FontAwesomeIcon), typeof(FontAwesomeIconRenderer))]
namespace CalvaNo.Droid.CustomRenderers
{
    public class FontAwesomeIconRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            // Set only on first attach, not when the element is swapped.
            if (e.OldElement == null)
            {
                Control.Typeface = Typeface.CreateFromAsset(Forms.Context.Assets, "FontAwesome.ttf");
            }
        }
    }
}
