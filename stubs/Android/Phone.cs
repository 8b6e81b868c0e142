// Stand-in for the Android device: its state (the activity on top, channels, notifications, toasts, permissions,
// the FCM token, settings) and what a person or the system does to it (launch the app, open a link, deliver a push
// message, tap a notification). It prints one line for each thing that a person would see or that happens to the app.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Firebase.Messaging;

namespace Android
{
    public static class Phone
    {
        public static Assembly App;
        public static Activity Top;
        public static Webkit.WebView WebView;
        public static int SdkInt, PlayServices;
        public static string AndroidId, Token;
        // The user's answer to the next permission dialog.
        public static bool Answer;
        public static readonly Dictionary<string, NotificationChannel> Channels = new Dictionary<string, NotificationChannel>();
        public static readonly Dictionary<int, Notification> Notifications = new Dictionary<int, Notification>();
        public static readonly List<string> Toasts = new List<string>();
        public static readonly HashSet<string> Grants = new HashSet<string>();

        /// <summary>
        /// A new device (API 34, Play services present) with the app installed and not running.
        /// </summary>
        public static void Install(Assembly app)
        {
            App = app;
            Top = null;
            WebView = null;
            SdkInt = 34;
            PlayServices = 0;
            AndroidId = Guid.NewGuid().ToString("N").Substring(16);
            Token = null;
            Answer = false;
            Channels.Clear();
            Notifications.Clear();
            Toasts.Clear();
            Grants.Clear();
        }

        public static void Print(string line) => Console.WriteLine(line.TrimEnd());

        public static void Launch() => Start(new Intent(null, Find<ActivityAttribute>(a => a.MainLauncher)));

        public static void Open(string url)
        {
            var uri = new Uri(url);
            Top = null; // the link is opened in another app, which is on top
            Start(new Intent(null, Find<IntentFilterAttribute>(f => f.DataScheme == uri.Scheme && f.DataHost == uri.Host))
            {
                Action = Intent.ActionView,
                Data = Net.Uri.Parse(url)
            });
        }

        public static void Push(IDictionary<string, string> data) => Service().OnMessageReceived(new RemoteMessage(data));

        /// <summary>
        /// Taps notification id (button 0) or one of its buttons (1 or 2).
        /// </summary>
        public static void Tap(int id, int button = 0)
        {
            var notification = Notifications[id];
            if (button == 0 && notification.AutoCancel)
                Cancel(id);
            (button == 0 ? notification.ContentIntent : notification.Actions[button - 1].Intent).Send();
        }

        /// <summary>
        /// Another app sends a broadcast to one of the app's receivers: only an exported one takes it.
        /// </summary>
        public static void Broadcast(Intent intent)
        {
            if (intent.Component.GetCustomAttribute<BroadcastReceiverAttribute>().Exported)
                ((BroadcastReceiver)Activator.CreateInstance(intent.Component)).OnReceive(Application.Context, intent);
        }

        internal static void Start(Intent intent)
        {
            var type = intent.Component;
            if (Top?.GetType() == type && type.GetCustomAttribute<ActivityAttribute>().LaunchMode == LaunchMode.SingleTop)
            {
                Print($"{type.Name} new intent {intent}");
                Top.NewIntent(intent);
                return;
            }
            Top = (Activity)Activator.CreateInstance(type);
            Top.Intent = intent;
            Print($"{type.Name} started {intent}");
            Top.Create();
        }

        internal static FirebaseMessagingService Service() => (FirebaseMessagingService)Activator.CreateInstance(
            Find<IntentFilterAttribute>(f => f.Actions.Contains("com.google.firebase.MESSAGING_EVENT")));

        static Type Find<T>(Func<T, bool> match) where T : Attribute
            => App.GetTypes().FirstOrDefault(t => t.GetCustomAttributes<T>().Any(match))
               ?? throw new InvalidOperationException("no part of the app takes this");

        internal static void Notify(int id, Notification notification)
        {
            Notifications[id] = notification;
            Print($"notification {id} {notification}");
        }

        internal static void Cancel(int id)
        {
            if (Notifications.Remove(id))
                Print($"notification {id} cancelled");
        }

        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            Print($"dialog: allow {string.Join(", ", permissions)}? {(Answer ? "allow" : "deny")}");
            if (Answer)
                Grants.UnionWith(permissions);
            activity.OnRequestPermissionsResult(requestCode, permissions,
                permissions.Select(p => Answer ? Permission.Granted : Permission.Denied).ToArray());
        }
    }
}
