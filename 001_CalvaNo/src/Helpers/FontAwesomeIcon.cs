/*
 * A Label whose constructor sets its font family to the FontAwesome typeface.
 */
using Xamarin.Forms;

namespace CalvaNo.Helpers
{
    public class FontAwesomeIcon : Label
    {
        public const string Typeface = "FontAwesome";

        public FontAwesomeIcon()
        {
            FontFamily = Typeface;
        }
    }
}
