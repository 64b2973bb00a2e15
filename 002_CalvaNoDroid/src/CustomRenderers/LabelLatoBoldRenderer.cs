/*
 * Renders LabelLatoBold labels on Android in the Lato-Bold font loaded from the app's assets.
 */
using Android.Graphics;
using CalvaNo.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Label = Xamarin.Forms.Label;

[assembly: ExportRenderer(typeof(CalvaNo.Helpers.LabelLatoBold), typeof(LabelLatoBoldRenderer))]
namespace CalvaNo.Droid.CustomRenderers
{
    public class LabelLatoBoldRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            // Only on first attach; a renderer reused for another element keeps the typeface
            // already on its native view.
            if (e.OldElement == null)
            {
                Control.Typeface = Typeface.CreateFromAsset(Forms.Context.Assets, "Lato-Bold.ttf");
            }
        }
    }
}
