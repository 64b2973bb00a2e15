/*
 * Builds a tappable frame holding an optional icon and a text label laid out side by side, with
 * colors and frame style picked by the inverse-style flag. On tap, the byte ContentType in the
 * parameters chooses the action: run the supplied callbacks, open a hyperlink, open the email app,
 * or open the phone dialer with Content.
 */
using CalvaNo.Helpers;
using System;
using Xamarin.Forms;

namespace CalvaNo.UserControls
{
    public class FramedButton : Frame
    {
        public FramedButton(BtnCtrlParams p)
        {
            // Inverse style uses AppColor for icon and text, otherwise AppTextColor; both are
            // unboxed from object, so a value that is not a Color throws here.
            Color iconAndTextColor = p.UseInverseStyle ? (Color)p.AppColor : (Color)p.AppTextColor;
            Style frameStyle = p.UseInverseStyle ? (Style)p.FrameInverseBtnStyle : (Style)p.FrameBtnStyle;
            StackLayout labelsPanel = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
            if (p.HasIcon)
                labelsPanel.Children.Add(new FontAwesomeIcon { Text = p.IconText, TextColor = iconAndTextColor, Margin = new Thickness(0, 0, 5, 0) });
            labelsPanel.Children.Add(new LabelLatoRegular { Text = p.BtnText, TextColor = iconAndTextColor });
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            // The handler captures p, so Content and the callbacks are read when the tap happens,
            // not when the button is built.
            tapGestureRecognizer.Tapped += async (s, e) =>
            {
                switch (p.ContentType)
                {
                    // Value 0 means plain callbacks: OnClicked runs first, then OnClickedAsync is
                    // awaited; either may be null, and both run if both are set. A value matching
                    // no case does nothing.
                    case 0:
                        p.OnClicked?.Invoke();
                        if (p.OnClickedAsync != null)
                        {
                            await p.OnClickedAsync.Invoke();
                        }
                        break;
                    case (byte)PDHelper.ContentType.HyperLink:
                        await AppUtilities.OpenHyperLink(p.Content);
                        break;
                    case (byte)PDHelper.ContentType.Email:
                        await AppUtilities.OpenEmailApp(new string[] { p.Content });
                        break;
                    case (byte)PDHelper.ContentType.Phone:
                        var dialerErr = AppUtilities.OpenPhoneDialer(p.Content);
                        // A non-empty string from the dialer is an error message, shown to the user.
                        if (dialerErr.Length > 0)
                        {
                            await Application.Current.MainPage.DisplayAlert("System Error", dialerErr, "OK");
                        }
                        break;
                }
            };
            // set properties          
            Padding = new Thickness(10);
            // Padding set directly above takes precedence over any Padding setter in this style.
            Style = frameStyle;
            Content = labelsPanel;
            GestureRecognizers.Add(tapGestureRecognizer);
        }
    }
}
