using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace CalvaNo.Helpers
{
    // Subclasses of the Forms controls so the platform renderers can target them.

    public class CustomFrame : Frame
    {
    }

    public class CustomEntry : Entry
    {
    }

    public class CustomBorderlessEntry : Entry
    {
    }

    public class CustomButton : Button
    {
    }

    public class CustomEditor : Editor
    {
    }

    public class LabelLatoBlack : Label
    {
    }

    public class LabelLatoRegular : Label
    {
    }

    public class LabelLatoItalic : Label
    {
    }

    public class LabelLatoLightItalic : Label
    {
    }

    /// <summary>
    /// Web view of the notes editor. The platform renderer runs BackCommand on a back swipe and
    /// passes the editor's changes to InvokeSaveAction.
    /// </summary>
    public class CustomWebView : WebView
    {
        Action<string> saveAction;

        public ICommand BackCommand { get; set; }

        public void RegisterSaveAction(Action<string> callback)
        {
            saveAction = callback;
        }

        /// <summary>
        /// Called by the renderer's script bridge, off the main thread.
        /// </summary>
        public void InvokeSaveAction(string data)
        {
            Device.BeginInvokeOnMainThread(() => saveAction?.Invoke(data));
        }
    }

    /// <summary>
    /// Highlight colour button of the notes toolbar; its BackgroundColor is the colour applied to
    /// CustomWebView.
    /// </summary>
    public class CustomWebHighlightButton : Button
    {
        public CustomWebView CustomWebView { get; set; }
    }
}
