// Stand-in for the Android platform of Xamarin.Forms (the Xamarin.Forms core is the real package): Forms.Init,
// renderer export, the activity that loads the application and the web view renderer.
using System;
using System.ComponentModel;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = DispatchProxy.Create<IPlatformServices, PlatformServices>();
            DependencyService.RegisterSingleton(DispatchProxy.Create<ISystemResourcesProvider, PlatformServices>());
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }
    }

    // The platform's services: Android, the caller's thread as the main thread, the loaded assemblies.
    public class PlatformServices : DispatchProxy
    {
        protected override object Invoke(MethodInfo method, object[] args)
        {
            switch (method.Name)
            {
                case "get_RuntimePlatform": return Device.Android;
                case "GetAssemblies": return AppDomain.CurrentDomain.GetAssemblies();
                case "GetSystemResources": return new ResourceDictionary();
                // Runs the action at once on the calling thread, unlike Xamarin.Forms on Android,
                // which posts it to the main looper to run later.
                case "BeginInvokeOnMainThread": ((Action)args[0])(); return null;
                default: return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        /// <summary>
        /// Shows only a ContentPage whose content is a WebView, through the renderer registered for
        /// the view's type, unlike the real activity, which renders any page tree.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            var view = ((ContentPage)application.MainPage).Content;
            var renderer = (WebViewRenderer)Activator.CreateInstance(Registrar.Registered.GetHandlerType(view.GetType()), this);
            renderer.SetElement((WebView)view);
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    /// <summary>
    /// Makes the Android web view and follows its element: a new Source is loaded, Eval runs the script.
    /// </summary>
    public class WebViewRenderer
    {
        readonly Context context;

        public WebViewRenderer(Context context) { this.context = context; }

        public WebView Element { get; private set; }

        public global::Android.Webkit.WebView Control { get; private set; }

        internal void SetElement(WebView element)
        {
            Element = element;
            element.PropertyChanged += OnElementPropertyChanged;
            ((IWebViewController)element).EvalRequested += (sender, e) => Control.EvaluateJavascript(e.Script, null);
            OnElementChanged(new ElementChangedEventArgs<WebView>(null, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            Control = Control ?? new global::Android.Webkit.WebView(context);
        }

        void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == WebView.SourceProperty.PropertyName)
                Control.LoadUrl(((UrlWebViewSource)Element.Source).Url);
        }

        protected virtual void Dispose(bool disposing) { }
    }

    public class FormsWebViewClient : global::Android.Webkit.WebViewClient
    {
        public FormsWebViewClient(WebViewRenderer renderer) { }
    }
}

namespace Xamarin.Forms.Platform.Android.AppLinks
{
    public static class AndroidAppLinks
    {
        public static void Init(Activity activity) { }
    }
}
