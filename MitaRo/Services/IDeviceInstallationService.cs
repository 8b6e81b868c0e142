/*
 * The platform side of push registration: the device's id and push token, and the installation
 * built from them for the server.
 */
using MitaRo.Models;

namespace MitaRo.Services
{
    public interface IDeviceInstallationService
    {
        string Token { get; set; }
        bool NotificationsSupported { get; }
        string GetDeviceId();
        DeviceInstallation GetDeviceInstallation(params string[] tags);
        void ForceRenewToken();
    }
}
