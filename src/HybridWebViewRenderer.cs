/*
 * Lets JavaScript in a HybridWebView page call back into C# on Android. When an element is
 * attached, the renderer installs a web client that defines invokeCSharpAction after every page
 * load, registers a JSBridge under the name jsBridge, and loads the element's Uri. The bridge
 * reaches the element only through a weak reference to the renderer and passes each string on to
 * HybridWebView.InvokeAction. Detaching or disposing calls Cleanup on the element, and detaching
 * also removes the bridge.
 */
using Android.Content;
using Android.Webkit;
using MitaRo;
using MitaRo.Droid;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(HybridWebView), typeof(HybridWebViewRenderer))]

namespace MitaRo.Droid
{
    public class HybridWebViewRenderer : WebViewRenderer
    {
        /// <summary>
        /// Page scripts call invokeCSharpAction, which forwards to the object registered as
        /// jsBridge below, so both names must stay in step.
        /// </summary>
        const string JavascriptFunction = "function invokeCSharpAction(data){jsBridge.invokeAction(data);}";
        Context _context;

        public HybridWebViewRenderer(Context context) : base(context)
        {
            _context = context;
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null)
            {
                Control.RemoveJavascriptInterface("jsBridge");
                ((HybridWebView)e.OldElement).Cleanup();
            }

            if (e.NewElement != null)
            {
                // The function is evaluated when each page finishes loading, because a new page
                // starts without it.
                Control.SetWebViewClient(new JavascriptWebViewClient(this, $"javascript: {JavascriptFunction}"));

                Control.AddJavascriptInterface(new JSBridge(this), "jsBridge");
                // A null Uri loads an empty string instead of throwing.
                Control.LoadUrl(((HybridWebView)Element).Uri ?? "");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ((HybridWebView)Element)?.Cleanup();
            }

            base.Dispose(disposing);
        }
    }

    public class JavascriptWebViewClient : FormsWebViewClient
    {
        string _javascript;

        public JavascriptWebViewClient(HybridWebViewRenderer renderer, string javascript) : base(renderer)
        {
            _javascript = javascript;
        }

        public override void OnPageFinished(Android.Webkit.WebView view, string url)
        {
            base.OnPageFinished(view, url);
            view.EvaluateJavascript(_javascript, null);
        }
    }


    public class JSBridge : Java.Lang.Object
    {
        /// <summary>
        /// The WebView holds the bridge, so a weak reference keeps it from keeping the renderer
        /// alive; after collection, calls are dropped.
        /// </summary>
        readonly WeakReference<HybridWebViewRenderer> hybridWebViewRenderer;

        public JSBridge(HybridWebViewRenderer hybridRenderer)
        {
            hybridWebViewRenderer = new WeakReference<HybridWebViewRenderer>(hybridRenderer);
        }

        [Android.Webkit.JavascriptInterface]
        [Java.Interop.Export("invokeAction")]
        public void InvokeAction(string data)
        {
            HybridWebViewRenderer hybridRenderer;

            if (hybridWebViewRenderer != null && hybridWebViewRenderer.TryGetTarget(out hybridRenderer))
            {
                // Only the first two parts are used: "a|b|c" becomes InvokeAction("a", "b") and
                // "c" is ignored.
                if (data.Contains("|"))
                {
                    string[] p = data.Split("|");
                    ((HybridWebView)hybridRenderer.Element).InvokeAction(p[0], p[1]);
                }
                else ((HybridWebView)hybridRenderer.Element).InvokeAction(data);
            }
        }
    }
}
