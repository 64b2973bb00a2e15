using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalvaNo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EventDetails : ContentPage
	{
		public EventDetails()
		{
			// Builds the compiled XAML layout; named elements are unset before this call.
			InitializeComponent();
		}
	}
}
