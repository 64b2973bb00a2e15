/*
 * Renders LabelLatoItalic labels on Android in the Lato-Italic font loaded from the app's assets.
 */
using Android.Graphics;
using CalvaNo.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Label = Xamarin.Forms.Label;

[assembly: ExportRenderer(typeof(CalvaNo.Helpers.LabelLatoItalic), typeof(LabelLatoItalicRenderer))]
namespace CalvaNo.Droid.CustomRenderers
{
	public class LabelLatoItalicRenderer : LabelRenderer
	{
		protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
		{
			base.OnElementChanged(e);

			// Only on first attach; a swapped element keeps the typeface already set.
			if (e.OldElement == null)
			{
				Control.Typeface = Typeface.CreateFromAsset(Forms.Context.Assets, "Lato-Italic.ttf");
			}
		}
	}
}
