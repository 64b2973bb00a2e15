/*
 * Renders LabelLatoRegular labels on Android in the Lato-Regular font loaded from the app's
 * assets.
 */
using Android.Graphics;
using CalvaNo.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Label = Xamarin.Forms.Label;

[assembly: ExportRenderer(typeof(CalvaNo.Helpers.LabelLatoRegular), typeof(LabelLatoRegularRenderer))]
namespace CalvaNo.Droid.CustomRenderers
{
    public class LabelLatoRegularRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            // Only on first attach; a renderer reused for another element keeps the typeface
            // already on its native view, unchanged.
            if (e.OldElement == null)
            {
                Control.Typeface = Typeface.CreateFromAsset(Forms.Context.Assets, "Lato-Regular.ttf");
            }
        }
    }
}
