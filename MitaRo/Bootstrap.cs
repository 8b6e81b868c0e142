/*
 * Registers factories for the caller's device installation service and for the notification
 * registration service; it must run before either is resolved.
 */
using System;
using MitaRo.Services;

namespace MitaRo
{
    public static class Bootstrap
    {
        public static void Begin(Func<IDeviceInstallationService> deviceInstallationService)
        {
            ServiceContainer.Register(deviceInstallationService);
            ServiceContainer.Register<INotificationRegistrationService>(() => new NotificationRegistrationService());
        }
    }
}
