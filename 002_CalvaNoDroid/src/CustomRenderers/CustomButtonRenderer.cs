/*
 * Renders CustomButton buttons on Android in the Lato-Black font from the app's assets, with the
 * native control's all-caps setting turned off so the text shows in its own case.
 */
using Android.Graphics;
using Android.Widget;
using CalvaNo.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Button = Xamarin.Forms.Button;

[assembly: ExportRenderer(typeof(CalvaNo.Helpers.CustomButton), typeof(CustomButtonRenderer))]
namespace CalvaNo.Droid.CustomRenderers
{
    public class CustomButtonRenderer : ButtonRenderer
    {
        /// <summary>
        /// Adds nothing to the base drawing.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged( e );

            Control?.SetAllCaps(false);
            Control.Typeface = Typeface.CreateFromAsset(Forms.Context.Assets, "Lato-Black.ttf");
        }
    }
}
