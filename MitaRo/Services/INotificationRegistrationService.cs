/*
 * Refreshes this device's push registration with the server.
 */
using System.Threading.Tasks;

namespace MitaRo.Services
{
    public interface INotificationRegistrationService
    {
        Task RefreshRegistrationAsync();
    }
}
