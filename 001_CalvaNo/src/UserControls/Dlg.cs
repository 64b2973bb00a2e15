/*
 * Frames caller-supplied content in a rounded, padded box bordered in the caller's colour over the
 * shared background, and shows it only while the bound IsVisible value is true.
 */
using CalvaNo.Helpers;
using CalvaNo.UserControls;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalvaNo.UserControls
{
    public class Dlg : CustomFrame
    {
        public Dlg(DlgParams p)
        {
            Margin = new Thickness(15, 5, 20, 5);
            // Shadow is disabled only on iOS.
            HasShadow = Device.RuntimePlatform == "iOS" ? false : true;
            Padding = new Thickness(5);
            BorderColor = (Color)p.AppColor;
            BackgroundColor = (Color)Application.Current.Resources["viewBackgroundColor"];
            CornerRadius = 10;
            Content = p.Content;

            // The path resolves against the frame's BindingContext.
            this.SetBinding(IsVisibleProperty, p.BindingProperty);
        }
    }
}
