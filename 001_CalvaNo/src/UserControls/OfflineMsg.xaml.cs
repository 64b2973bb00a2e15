/*
 * Frame-based control with no logic of its own beyond loading its compiled XAML layout.
 */
using CalvaNo.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace CalvaNo.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OfflineMsg : CustomFrame
    {
        public OfflineMsg()
        {
            InitializeComponent();
        }


    }
}
