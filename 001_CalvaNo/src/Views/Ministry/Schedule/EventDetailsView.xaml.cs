/*
 * Code-behind for a content view whose layout comes from compiled XAML; the constructor only loads
 * it.
 */
using CalvaNo.Models;
using CalvaNo.Services;
using CalvaNo.Services.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalvaNo.Views.Ministry.Schedule
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EventDetailsView : ContentView
	{
        public EventDetailsView ()
		{
			InitializeComponent ();
        }
    }
}
