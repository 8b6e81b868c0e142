/*
 * Registers the device for push by sending its installation to the backend's installations path as
 * a JSON PUT. The device service is resolved on each call, so Bootstrap.Begin must have run first.
 * All instances share one static HttpClient.
 */
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace MitaRo.Services
{
    public class NotificationRegistrationService : INotificationRegistrationService
    {
        static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// PUTs the device installation to the server; a failed answer throws.
        /// </summary>
        public async Task RefreshRegistrationAsync()
        {
            var installation = ServiceContainer.Resolve<IDeviceInstallationService>().GetDeviceInstallation();
            var content = new StringContent(JsonConvert.SerializeObject(installation), Encoding.UTF8, "application/json");
            var response = await client.PutAsync(Config.BackendServiceEndpoint + "api/notifications/installations", content);
            response.EnsureSuccessStatusCode();
        }
    }
}
