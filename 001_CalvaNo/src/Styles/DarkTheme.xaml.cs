/*
 * Dark theme resource dictionary; its constructor loads the compiled XAML entries.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalvaNo.Styles
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DarkTheme : ResourceDictionary
	{
		public DarkTheme()
		{
			InitializeComponent();
		}
	}
}
