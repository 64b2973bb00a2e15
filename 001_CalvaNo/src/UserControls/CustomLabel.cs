/*
 * Builds a label of the chosen Label subtype from text, giving it the shared resource text colour
 * and vertical centring, and exposes it through Label.
 */
using Xamarin.Forms;

namespace CalvaNo.UserControls
{
    public class CustomLabel<T> where T : Label, new()
    {
        public CustomLabel(string text)
        {
            // Resource lookup throws if the key is missing.
            Label = new T { Text = text, TextColor = (Color)Application.Current.Resources["viewTextColor"], VerticalOptions = LayoutOptions.Center };
        }

        public CustomLabel(LabelParams p)
        {
            Label = new T { Text = p.Text, TextColor = (Color)Application.Current.Resources["viewTextColor"], VerticalOptions = LayoutOptions.Center };
        }

        public Label Label { get; set; }
    }
}
