using System;
using System.Net.Http;
using System.Threading.Tasks;
using Android;
using MitaRo.Droid.Services;
using MitaRo.Services;
using Xunit;

namespace MitaRo.Tests
{
    public class RegistrationTests : DeviceTest
    {
        /// <summary>
        /// Gives the pushChannel the server stored under this phone's Android id, or null before
        /// any registration has arrived.
        /// </summary>
        static string Registered() => Server.Installations.TryGetValue(Phone.AndroidId, out var installation) ? (string)installation["pushChannel"] : null;

        static void Js(string data) => Phone.WebView.Call("jsBridge", "invokeAction", data);

        static bool? Ask()
        {
            var asked = new PostNotificationPermissionService().CheckAndRequestPermissions();
            // Waits at most two seconds; null means the task had not finished by then.
            return asked.Wait(2000) ? asked.Result : (bool?)null;
        }

        [Fact]
        public void LaunchRegistersTheStoredToken()
        {
            Launch();

            Eventually(() => Registered() == Phone.Token);
            Assert.Equal("fcm", (string)Server.Installations[Phone.AndroidId]["platform"]);
            Assert.Equal(Phone.Token, ServiceContainer.Resolve<IDeviceInstallationService>().Token);
        }

        [Fact]
        public void PageRenewsTheTokenAndAsksForPermission()
        {
            Launch();
            var first = Phone.Token;

            Js("renewToken");
            Assert.NotEqual(first, Phone.Token);
            Assert.Equal(Phone.Token, ServiceContainer.Resolve<IDeviceInstallationService>().Token);
            Eventually(() => Registered() == Phone.Token);

            Phone.Answer = true;
            Js("permission");
            Assert.Contains(Manifest.Permission.PostNotifications, Phone.Grants);
        }

        [Fact]
        public void UnknownNamesDoNothingAndDataLeavesTheNameInForce()
        {
            Launch();
            var first = Phone.Token;
            Phone.Answer = true;

            Js("nada");
            Js("nada|1");
            Assert.Equal(first, Phone.Token);
            Assert.Empty(Phone.Grants);

            Js("renewToken|1");
            Assert.NotEqual(first, Phone.Token);
        }

        [Fact]
        public void PermissionIsAskedFromApi33WhenNotGranted()
        {
            Launch();

            Assert.False(Ask()); // the dialog, answered deny
            Phone.Grants.Add(Manifest.Permission.PostNotifications);
            Assert.True(Ask()); // no dialog: its answer would be deny
            Phone.Grants.Clear();
            // Below API 33 no dialog is shown and true comes back although no grant is held.
            Phone.SdkInt = 32;
            Assert.True(Ask());
        }

        [Fact]
        public void InstallationNeedsPlayServicesAndAToken()
        {
            var service = new DeviceInstallationService();

            // PlayServices sets the availability code: 2 gives the update-required error, 9 "not
            // supported", and 0 passes on to the token check, which fails because a new service
            // has no token.
            Phone.PlayServices = 2;
            Assert.Equal("SERVICE_VERSION_UPDATE_REQUIRED", Assert.Throws<Exception>(() => service.GetDeviceInstallation()).Message);
            Phone.PlayServices = 9;
            Assert.Equal("This device is not supported", Assert.Throws<Exception>(() => service.GetDeviceInstallation()).Message);
            Phone.PlayServices = 0;
            Assert.Equal("Unable to resolve token for FCM", Assert.Throws<Exception>(() => service.GetDeviceInstallation()).Message);
        }

        [Fact]
        public async Task RegistrationThatTheServerRefusesThrows()
        {
            Bootstrap.Begin(() => new DeviceInstallationService { Token = "t" });
            Config.BackendServiceEndpoint = Endpoint + "elsewhere/";

            await Assert.ThrowsAsync<HttpRequestException>(() => ServiceContainer.Resolve<INotificationRegistrationService>().RefreshRegistrationAsync());
        }
    }
}
