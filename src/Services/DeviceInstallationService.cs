/*
 * Supplies the Android side of push registration: it reports whether Google Play services is
 * available and reads the device's Android ID. It packs that ID, the current messaging token and
 * caller-supplied tags into a DeviceInstallation with platform "fcm". Token is written from
 * outside (the messaging service's OnNewToken sets it) and must be non-blank before
 * GetDeviceInstallation is called, or that method throws. ForceRenewToken deletes the current
 * token and asks Firebase for a new one, delivering it to the main activity. A second service
 * checks and, when needed, requests the post-notifications runtime permission.
 */
using Android.Provider;
using Firebase.Messaging;
using MitaRo.Services;
using Android.Gms.Common;
using AndroidApp = Android.App.Application;
using Android.OS;
using Android.Content;
using Android;
using Xamarin.Essentials;
using System.Threading.Tasks;
using Permission = Xamarin.Essentials.Permissions.BasePlatformPermission;
using MitaRo.Models;

namespace MitaRo.Droid.Services
{
    public class DeviceInstallationService : IDeviceInstallationService
    {
        /// <summary>
        /// Holds the last token pushed in from outside; it stays null until then, so
        /// GetDeviceInstallation throws until one arrives.
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// Re-queried on every read; true only when the availability check returns Success, so any
        /// other result code counts as unsupported.
        /// </summary>
        public bool NotificationsSupported =>
            GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(AndroidApp.Context) == ConnectionResult.Success;

        /// <summary>
        /// Android ID of the device, used below as the installation id.
        /// </summary>
        public string GetDeviceId() =>
            Settings.Secure.GetString(AndroidApp.Context.ContentResolver, Settings.Secure.AndroidId);

        public DeviceInstallation GetDeviceInstallation(params string[] tags)
        {
            // The Play services check comes first, so a device without them reports that error
            // even when a token is present.
            if (!NotificationsSupported)
                throw new System.Exception(GetPlayServicesError());

            if (string.IsNullOrWhiteSpace(Token))
                throw new System.Exception("Unable to resolve token for FCM");

            var installation = new DeviceInstallation
            {
                InstallationId = GetDeviceId(),
                Platform = "fcm",
                PushChannel = Token
            };
            // Tags are appended in the order given; calling with no arguments leaves Tags empty.
            installation.Tags.AddRange(tags);

            return installation;
        }

        public void ForceRenewToken()
        {
            // The delete is attempted first and any exception from it is ignored, so the new-token
            // request below runs either way; the listener registered is the main activity
            // instance, which receives the fresh token.
            try
            {
                // Delete Refresh token (FID), to force the app to get a new Token
                FirebaseMessaging.Instance.DeleteToken();
            }
            catch (System.Exception ex)
            {
                 
            }
            //Get a new token
            FirebaseMessaging.Instance.GetToken().AddOnSuccessListener(MainActivity.MainActivityInstance);
        }

        /// <summary>
        /// Queries availability again rather than reusing NotificationsSupported; if the code is
        /// now Success, it falls through to the generic message.
        /// </summary>
        private string GetPlayServicesError()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(AndroidApp.Context);

            // User-resolvable codes get the platform's own error text; any other failure gets a
            // fixed "not supported" message.
            if (resultCode != ConnectionResult.Success)
                return GoogleApiAvailability.Instance.IsUserResolvableError(resultCode) ?
                           GoogleApiAvailability.Instance.GetErrorString(resultCode) :
                           "This device is not supported";

            return "An error occurred preventing the use of push notifications";
        }
    }

    /// <summary>
    /// Xamarin.Essentials permission type declaring the single runtime permission
    /// POST_NOTIFICATIONS, so CheckStatusAsync and RequestAsync can be used for it.
    /// </summary>
    internal class PostNotificationsPermission : Permission
    {
        public override (string androidPermission, bool isRuntime)[] RequiredPermissions
        {
            get
            {
                var permissions = new System.Collections.Generic.List<(string androidPermission, bool isRuntime)>();
                permissions.Add((Android.Manifest.Permission.PostNotifications, true));
                return permissions.ToArray();
            }
        }
    }

    public class PostNotificationPermissionService : IPostNotificationPermissionService
    {
        public async Task<bool> CheckAndRequestPermissions()
        {
            // Below API 33 the method returns true without checking anything. From 33 on, it
            // returns true if already granted; otherwise it shows the request and returns true
            // only for Granted, so a denial or any other status yields false.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
            {
            var status = await Permissions.CheckStatusAsync<PostNotificationsPermission>();
                if(status == PermissionStatus.Granted)
            {
                    return true;
            }

                // Reached only when not yet granted, so the system prompt is not shown to users
                // who have already allowed it.
                var request = await Permissions.RequestAsync<PostNotificationsPermission>();

                if ( request == PermissionStatus.Granted)
                {
                    return true;
        }

                return false;
            }

            return true;
        }
    }
}
