/*
 * Renders CustomEditor editors on Android with a transparent background, the Lato-Regular font
 * from the app's assets and the element's Placeholder shown as a native hint.
 */
using Android.Graphics;
using CalvaNo.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;
using CustomEditor = CalvaNo.Helpers.CustomEditor;
using Editor = Xamarin.Forms.Editor;

[assembly: ExportRenderer(typeof(CustomEditor), typeof(CustomEditorRenderer))]
namespace CalvaNo.Droid.CustomRenderers
{
    public class CustomEditorRenderer : EditorRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            Control?.SetBackgroundColor(Color.Transparent);
            Control.Typeface = Typeface.CreateFromAsset(Forms.Context.Assets, "Lato-Regular.ttf");

            // Element, not e.NewElement, is read after the base call has set it; the hint is
            // copied only here, on element change.
            if (Element != null)
            {
                // The placeholder becomes a light grey native hint.
                Control.Hint = Element.Placeholder;
                Control.SetHintTextColor(Color.LightGray);
            }
        }
    }
}
