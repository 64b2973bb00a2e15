/*
 * Wraps a DatePicker in a rounded, zero-padded frame and binds its Date to the path in
 * BindingProperty, with background from the viewBackgroundColor resource.
 */
using CalvaNo.Helpers;
using Xamarin.Forms;

namespace CalvaNo.UserControls
{
    public class FramedDate : CustomFrame
    {
        public FramedDate(DateCtrlParams p)
        {
            var ctrlDate = new DatePicker { BackgroundColor = (Color)Application.Current.Resources["viewBackgroundColor"] };
            ctrlDate.SetBinding(DatePicker.DateProperty, p.BindingProperty);
            Padding = new Thickness(0);
            CornerRadius = 5;
            
            Content = ctrlDate;
        }
    }    
}
