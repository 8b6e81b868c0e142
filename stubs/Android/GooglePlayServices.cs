// Stand-in for Xamarin.GooglePlayServices.Tasks and .Basement: a finished task, and the Play services status of the
// device in Phone.
using Android;
using Android.Content;

namespace Android.Gms.Tasks
{
    public interface IOnSuccessListener
    {
        void OnSuccess(Java.Lang.Object result);
    }

    public class Task
    {
        readonly Java.Lang.Object result;

        internal Task(string result) { this.result = new Java.Lang.Object { Text = result }; }

        public Task AddOnSuccessListener(IOnSuccessListener listener)
        {
            // The listener runs at once on the calling thread, unlike Play services, which posts
            // it to the main thread.
            listener.OnSuccess(result);
            return this;
        }
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
    }

    public class GoogleApiAvailability
    {
        static readonly string[] errors = { "SUCCESS", "SERVICE_MISSING", "SERVICE_VERSION_UPDATE_REQUIRED", "SERVICE_DISABLED" };

        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Context context) => Phone.PlayServices;

        public bool IsUserResolvableError(int errorCode) => errorCode >= 1 && errorCode <= 3;

        public string GetErrorString(int errorCode) => errors[errorCode];
    }
}
