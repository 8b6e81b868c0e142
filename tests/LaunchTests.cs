/*
 * Launches the app once and checks what start-up leaves behind: MainActivity on top, three
 * notification channels, the phone's FCM token in the installation service, and a page loaded from
 * the launch URL with a single bridge script injected.
 */
using System.Linq;
using System.Net;
using Android;
using Android.App;
using MitaRo.Droid;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MitaRo.Tests
{
    public class LaunchTests : DeviceTest
    {
        [Fact]
        public void LaunchMakesChannelsTakesTokenAndLoadsThePageWithTheBridge()
        {
            Launch();

            Assert.IsType<MainActivity>(Phone.Top);
            Assert.Equal(new[] { "L01 Informativos High", "L02 Campanhas Default", "L03 Pedidos High" },
                Phone.Channels.Values.Select(c => $"{c.Id} {c.Name} {c.Importance}").OrderBy(c => c));
            Assert.Equal(Phone.Token, ServiceContainer.Resolve<Services.IDeviceInstallationService>().Token);

            var prefix = Config.LaunchURL + "?js=";
            Assert.StartsWith(prefix, Phone.WebView.Url);
            // Everything after "?js=" is URL-encoded JSON of the installation; decoding and
            // parsing it exposes its installationId, platform and pushChannel.
            var info = JObject.Parse(WebUtility.UrlDecode(Phone.WebView.Url.Substring(prefix.Length)));
            Assert.Equal(Phone.AndroidId, (string)info["installationId"]);
            Assert.Equal("fcm", (string)info["platform"]);
            Assert.Equal(Phone.Token, (string)info["pushChannel"]);
            Assert.Equal("javascript: function invokeCSharpAction(data){jsBridge.invokeAction(data);}", Phone.WebView.Scripts.Single());
        }
    }
}
