/*
 * Code-behind for a ContentView whose layout and controls all come from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalvaNo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SwipeToGoBack : ContentView
    {
        public SwipeToGoBack()
        {
            // Builds the XAML-declared content, so named elements exist only after this call.
            InitializeComponent();
        }
    }
}
