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

            // A transparent background hides the native field underline and lets the page colour
            // show through.
            Control?.SetBackgroundColor(Color.Transparent);
            Control.Typeface = Typeface.CreateFromAsset(Forms.Context.Assets, "Lato-Regular.ttf");

            if (Element != null)
            {
                // The cast depends on this renderer being exported only for CustomEditor. The
                // placeholder becomes a light grey native hint.
                var element = (CustomEditor)Element;
                Control.Hint = element.Placeholder;
                Control.SetHintTextColor(Color.LightGray);
            }
        }
    }
}
