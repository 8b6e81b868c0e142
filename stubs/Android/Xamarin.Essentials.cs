// Stand-in for the Android part of Xamarin.Essentials (the served package is a reference assembly without it):
// permissions checked against the grants of the device in Phone and asked for through its dialog.
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public enum PermissionStatus { Unknown, Denied, Granted }

    public static class Platform
    {
        static Activity activity;
        static TaskCompletionSource<PermissionStatus> request;

        public static void Init(Activity activity, Bundle bundle) => Platform.activity = activity;

        /// <summary>
        /// Ignores the request code and the permissions and settles whichever request is pending,
        /// unlike Xamarin.Essentials, which matches each result to its request by request code.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
            => request?.TrySetResult(grantResults.All(r => r == Permission.Granted) ? PermissionStatus.Granted : PermissionStatus.Denied);

        internal static Task<PermissionStatus> Request(string[] permissions)
        {
            request = new TaskCompletionSource<PermissionStatus>();
            Phone.RequestPermissions(activity, permissions, 1);
            return request.Task;
        }
    }

    public static class Permissions
    {
        public abstract class BasePlatformPermission
        {
            public abstract (string androidPermission, bool isRuntime)[] RequiredPermissions { get; }
        }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePlatformPermission, new()
            => Task.FromResult(new TPermission().RequiredPermissions.All(p => Phone.Grants.Contains(p.androidPermission))
                ? PermissionStatus.Granted : PermissionStatus.Denied);

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePlatformPermission, new()
            => Platform.Request(new TPermission().RequiredPermissions.Select(p => p.androidPermission).ToArray());
    }
}
