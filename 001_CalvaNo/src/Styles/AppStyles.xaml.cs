/*
 * Compiled XAML resource dictionary whose constructor loads the resources declared in its paired
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CalvaNo.Helpers;

namespace CalvaNo.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppStyles : ResourceDictionary
    {
        public AppStyles()
        {
            // Without this call the dictionary holds none of the markup's resources.
            InitializeComponent();
        }
    }
}
