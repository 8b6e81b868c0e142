/*
 * Fills the page with one hybrid web view and sends the calls the page makes by name to platform
 * services. Those services are resolved from ServiceContainer at call time, so Bootstrap must have
 * registered them first. Write-only properties let other code load a URL or run script in the
 * view. cInfo builds a new installation from the device service on every read.
 */
using MitaRo.Models;
using MitaRo.Services;
using Xamarin.Forms;

namespace MitaRo
{
    public class MainPage : ContentPage
    {
        readonly HybridWebView webView = new HybridWebView();

        public MainPage()
        {
            webView.RegisterAction(OnAction);
            Content = webView;
        }

        public DeviceInstallation cInfo
        {
            get
            {
                var service = ServiceContainer.Resolve<IDeviceInstallationService>();
                return new DeviceInstallation { InstallationId = service.GetDeviceId(), Platform = "fcm", PushChannel = service.Token };
            }
        }

        public string DeepLinkURL { get; set; } = string.Empty;

        public string LaunchURL
        {
            set
            {
                webView.Uri = value;
                // Uri keeps the value on the view's own bindable property, and Source, converted
                // from the string, is the one Xamarin.Forms loads.
                webView.Source = value;
            }
        }

        public string JSexecute
        {
            set => webView.Eval(value);
        }

        // The page's calls: other names are ignored.
        void OnAction(string name, string data)
        {
            switch (name)
            {
                case "permission":
                    // The returned task is not awaited, so OnAction returns without waiting for
                    // its result.
                    ServiceContainer.Resolve<IPostNotificationPermissionService>().CheckAndRequestPermissions();
                    break;
                case "renewToken":
                    ServiceContainer.Resolve<IDeviceInstallationService>().ForceRenewToken();
                    break;
            }
        }
    }
}
