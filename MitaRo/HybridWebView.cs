using System;
using Xamarin.Forms;

namespace MitaRo
{
    /// <summary>
    /// A web view whose page can call back into the app through one registered action.
    /// </summary>
    public class HybridWebView : WebView
    {
        Action<string, string> action;

        public static readonly BindableProperty UriProperty =
            BindableProperty.Create(nameof(Uri), typeof(string), typeof(HybridWebView));

        public string Uri
        {
            get => (string)GetValue(UriProperty);
            set => SetValue(UriProperty, value);
        }

        public void RegisterAction(Action<string, string> callback) => action = callback;

        public void Cleanup() => action = null;

        public void InvokeAction(string name) => InvokeAction(name, null);

        public void InvokeAction(string name, string data) => action?.Invoke(name, data);
    }
}
