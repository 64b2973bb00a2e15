/*
 * Wraps an entry in a rounded, zero-padded frame with colors from app resources, applying the
 * optional keyboard, placeholder and behaviors from the parameters and binding Text to
 * BindingProperty.
 */
using CalvaNo.Helpers;
using Xamarin.Forms;

namespace CalvaNo.UserControls
{
    public class FramedEntry : CustomFrame
    {
        public FramedEntry(FramedEntryParams p)
        {
            var ctrlEntry = new CustomEntry { BackgroundColor = (Color)Application.Current.Resources["viewBackgroundColor"], TextColor = (Color)Application.Current.Resources["viewTextColor"] };
            if (p.Keyboard != null)
                ctrlEntry.Keyboard = p.Keyboard;
            // Placeholder defaults to an empty string, which skips this; setting it to null makes
            // this check throw.
            if (p.Placeholder.Length > 0)
            {
                ctrlEntry.Placeholder = p.Placeholder;
            }
            ctrlEntry.SetBinding(Entry.TextProperty, p.BindingProperty);
            // Behaviors is optional; each one is attached to the inner entry, not to the frame.
            if (p.Behaviors!=null)
            {
                foreach (var behavior in p.Behaviors)
                {
                    ctrlEntry.Behaviors.Add(behavior);
                }
            }
            Padding = new Thickness(0);
            CornerRadius = 5;
            Content = ctrlEntry;
        }
    }    
}
