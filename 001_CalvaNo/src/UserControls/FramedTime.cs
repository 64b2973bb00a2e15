/*
 * Wraps a TimePicker in a rounded, zero-padded frame and binds its Time to the path in
 * BindingProperty, with background from the viewBackgroundColor resource.
 */
using CalvaNo.Helpers;
using Xamarin.Forms;

namespace CalvaNo.UserControls
{
    public class FramedTime : CustomFrame
    {
        public FramedTime(TimeCtrlParams p)
        {
            var ctrlTime = new TimePicker { BackgroundColor = (Color)Application.Current.Resources["viewBackgroundColor"] };
            ctrlTime.SetBinding(TimePicker.TimeProperty, p.BindingProperty);
            Padding = new Thickness(0);
            CornerRadius = 5;
            Content = ctrlTime;
        }
    }    
}
