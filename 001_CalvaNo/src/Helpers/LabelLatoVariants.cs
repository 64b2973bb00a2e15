using Xamarin.Forms;

namespace CalvaNo.Helpers
{
    // Lato faces that only the Android renderers name; no page uses them yet.

    public class LabelLatoBold : Label
    {
    }

    public class LabelLatoBoldItalic : Label
    {
    }

    public class LabelLatoLight : Label
    {
    }
}
