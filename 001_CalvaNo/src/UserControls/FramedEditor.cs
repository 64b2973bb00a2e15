/*
 * Wraps an editor that grows with its text in a rounded, zero-padded frame, using the view color
 * resources and binding Text to the path in BindingProperty.
 */
using CalvaNo.Helpers;
using Xamarin.Forms;

namespace CalvaNo.UserControls
{
    public class FramedEditor : CustomFrame
    {
        public FramedEditor(FramedEditorParams p)
        {
            var ctrlEditor = new CustomEditor { AutoSize = EditorAutoSizeOption.TextChanges, BackgroundColor = (Color)Application.Current.Resources["viewBackgroundColor"], TextColor = (Color)Application.Current.Resources["viewTextColor"] };
            // A HeightRequest of zero or less leaves the height unset, so the editor keeps
            // auto-sizing to its content.
            if (p.HeightRequest > 0)
                ctrlEditor.HeightRequest = p.HeightRequest;
            ctrlEditor.SetBinding(Editor.TextProperty, p.BindingProperty);
            Padding = new Thickness(0);
            CornerRadius = 5;
            Content = ctrlEditor;
        }
    }    
}
