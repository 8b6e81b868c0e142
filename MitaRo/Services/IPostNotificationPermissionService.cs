/*
 * Asynchronous check and request of the notification-posting permission, giving a bool.
 */
using System.Threading.Tasks;

namespace MitaRo.Services
{
    public interface IPostNotificationPermissionService
    {
        Task<bool> CheckAndRequestPermissions();
    }
}
