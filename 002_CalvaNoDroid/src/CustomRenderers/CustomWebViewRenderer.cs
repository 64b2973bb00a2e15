/*
 * Hosts CustomWebView content in a native Android WebView and links page script and the Forms
 * element both ways. On attach the renderer enables JavaScript, installs a client that runs the
 * Source.InjectionJS script after each finished page, exposes a jsBridge object whose
 * invokeSaveAction reaches the element's InvokeSaveAction, and adds a listener that turns a
 * rightward swipe into BackCommand. HTML from an HtmlWebViewSource is loaded with the asset folder
 * as base, on attach and on each Source change.
 */
using System;
using Android.Content;
using Android.Webkit;
using Java.Interop;
using Java.Lang;
using CalvaNo.Droid.CustomRenderers;
using Xamarin.Forms.Platform.Android;
using Exception = System.Exception;
using String = System.String;
using WebView = Android.Webkit.WebView;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CalvaNo.Helpers.CustomWebView), typeof(CustomWebViewRenderer))]
namespace CalvaNo.Droid.CustomRenderers
{
    using App = Xamarin.Forms.Application;
    using CalvaNo.Helpers;
    using Xamarin.Forms;

    public class CustomWebViewRenderer : WebViewRenderer
    {
        /// <summary>
        /// The same view as Control, kept from the last element change.
        /// </summary>
        global::Android.Webkit.WebView webView;
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);
            webView = this.Control;
            // The touch listener keeps this element for its BackCommand.
            var customWebView = (CustomWebView)e.NewElement;
            webView.SetBackgroundColor(global::Android.Graphics.Color.Transparent);
            webView.Settings.JavaScriptEnabled = true;
            // The client evaluates this text after every finished page load, so a reload or a new
            // page gets the script again.
            webView.SetWebViewClient(new JavascriptWebViewClient(this, $"javascript: {Source.InjectionJS}"));
            // Page script reaches JSBridge as the global jsBridge; this needs JavaScript enabled
            // above.
            webView.AddJavascriptInterface(new JSBridge(this), "jsBridge");

            webView.SetOnTouchListener(new CustomOnTouchListener(customWebView));

            GenerateStringContent();
        }
        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Notes sets its HtmlWebViewSource after an asynchronous load. It is loaded here, as
            // on the first attach, and not a second time by the base renderer.
            if (e.PropertyName == Xamarin.Forms.WebView.SourceProperty.PropertyName && Element.Source is HtmlWebViewSource)
            {
                GenerateStringContent();
                return;
            }
            base.OnElementPropertyChanged(sender, e);
        }
        private void GenerateStringContent()
        {
            // The page names its fonts and zalvitiaMobileEditor.js relative to the Assets folder.
            var stringContent = (Element.Source as HtmlWebViewSource)?.Html;
            // A null or non-HTML source leaves the view as it is.
            if (stringContent != null)
                Control.LoadDataWithBaseURL("file:///android_asset/", stringContent, "text/html; charset=utf-8", "UTF-8", null);
        }
    }

    /// <summary>
    /// Keeps the Forms client behaviour, then runs one fixed script on each finished page and
    /// ignores its result.
    /// </summary>
    public class JavascriptWebViewClient : FormsWebViewClient
    {
        private String _javascript;

        public JavascriptWebViewClient(CustomWebViewRenderer renderer, string javascript) : base(renderer)
        {
            _javascript = javascript;
        }

        public override void OnPageFinished(Android.Webkit.WebView view, String url)
        {
            base.OnPageFinished(view, url);

            view.EvaluateJavascript(_javascript, null);
        }
    }

    /// <summary>
    /// Holds the renderer weakly, so the bridge does not keep it alive; once it is collected, calls
    /// from the page do nothing.
    /// </summary>
    public class JSBridge : Java.Lang.Object
    {
        readonly WeakReference<CustomWebViewRenderer> customWebViewRenderer;

        public JSBridge(CustomWebViewRenderer customRenderer)
        {
            customWebViewRenderer = new WeakReference<CustomWebViewRenderer>(customRenderer);
        }

        /// <summary>
        /// Together these attributes make the method callable from page script as invokeSaveAction.
        /// </summary>
        [JavascriptInterface]
        [Export("invokeSaveAction")]
        public void InvokeSaveAction(String data)
        {
            if (customWebViewRenderer != null && customWebViewRenderer.TryGetTarget(out CustomWebViewRenderer renderer))
            {
                (renderer.Element as CustomWebView).InvokeSaveAction(data);
            }
        }
    }

    public class CustomOnTouchListener : Java.Lang.Object, Android.Views.View.IOnTouchListener
    {
        /// <summary>
        /// Position of the last Down, in view pixels, compared with the Up position to detect a
        /// swipe.
        /// </summary>
        float oldX = 0f;
        float oldY = 0f;
        float newX;
        CustomWebView _webView;
        public CustomOnTouchListener(CustomWebView webView)
        {
            _webView = webView;
        }
        /// <summary>
        /// Returns false so the WebView still gets every event and scrolls and taps as usual.
        /// </summary>
        public bool OnTouch(global::Android.Views.View v, global::Android.Views.MotionEvent e)
        {
            if (e.Action == global::Android.Views.MotionEventActions.Down)
            {
                oldX = e.GetX(0);
                oldY = e.GetY(0);
            }

            if (e.Action == global::Android.Views.MotionEventActions.Up)
            {
                // At density 2.0 the threshold is 200 px: Down at x 50, Up at x 300 with y moved
                // 40 gives 250, above both 200 and 40, so back runs.
                newX = e.GetX();

                // A back swipe moves right by at least 100 dp, and more across than up or down, so a
                // tap or a vertical scroll with a little drift does not go back.
                if(newX - oldX > 100 * v.Resources.DisplayMetrics.Density && newX - oldX > System.Math.Abs(e.GetY() - oldY))
                {
                    _webView.BackCommand.Execute(null);
                }
            }

            return false;
        }
    }
}
