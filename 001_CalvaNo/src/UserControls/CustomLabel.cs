using Xamarin.Forms;

namespace CalvaNo.UserControls
{
    public class CustomLabel<T> where T : Label, new()
    {
        public CustomLabel(string text)
        {
            // Application resources must already hold "viewTextColor" as a Color, or the lookup or
            // cast throws while constructing the label.
            var title = new T { Text = text, TextColor = (Color)Application.Current.Resources["viewTextColor"], VerticalOptions = LayoutOptions.Center };
            Label = title;
        }

        public CustomLabel(LabelParams p)
        {
            var title = new T { Text = p.Text, TextColor = (Color)Application.Current.Resources["viewTextColor"], VerticalOptions = LayoutOptions.Center };
            Label = title;
        }

        public Label Label { get; set; }
    }
}
