// Stand-in for Mono.Android (the Android platform API): only the members that the app calls, acting on the device
// in Phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}

namespace Android.Util { internal class Log { } }

namespace Android.Views { internal class View { } }

namespace Java.Lang
{
    public class Object
    {
        internal string Text;

        public override string ToString() => Text ?? base.ToString();
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute(string name) { Name = name; }

        public string Name { get; }
    }
}

namespace Java.Net
{
    public class URL
    {
        readonly string spec;

        public URL(string spec) { this.spec = spec; }

        public HttpURLConnection OpenConnection() => new HttpURLConnection(spec);
    }

    public enum HttpStatus { Ok = 200 }

    public class HttpURLConnection
    {
        static readonly HttpClient client = new HttpClient();
        readonly string url;
        HttpResponseMessage response;

        internal HttpURLConnection(string url) { this.url = url; }

        public void Connect() => response = client.GetAsync(url).Result;

        public HttpStatus ResponseCode => (HttpStatus)response.StatusCode;

        public Stream InputStream => response.Content.ReadAsStreamAsync().Result;

        public void Disconnect() => response.Dispose();
    }
}

namespace Java.Util.Concurrent.Atomic
{
    public class AtomicInteger
    {
        int value;

        public AtomicInteger(int initialValue) { value = initialValue; }

        public int IncrementAndGet() => System.Threading.Interlocked.Increment(ref value);
    }
}

namespace Android.OS
{
    public class Bundle
    {
        internal readonly Dictionary<string, object> Map = new Dictionary<string, object>();

        public ICollection<string> KeySet() => Map.Keys;

        public string GetString(string key) => Map.GetValueOrDefault(key) as string;
    }

    public interface IParcelable { }

    public enum BuildVersionCodes { O = 26, Tiramisu = 33 }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)Phone.SdkInt;
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        System.Uri uri;

        /// <summary>
        /// System.Uri throws on a string that is not an absolute URI, while Android's Uri.Parse
        /// accepts any string.
        /// </summary>
        public static Uri Parse(string uriString) => new Uri { uri = new System.Uri(uriString) };

        public string EncodedAuthority => uri.Authority;

        public string Path => uri.LocalPath;

        public override string ToString() => uri.OriginalString;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>
            /// Only android_id has a value in this stub, and other names give null, while Android
            /// returns the stored setting.
            /// </summary>
            public static string GetString(ContentResolver resolver, string name) => name == AndroidId ? Phone.AndroidId : null;
        }
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public string PackageName => Phone.App.GetName().Name;

        /// <summary>
        /// Only the notification service is offered in this stub, while Android returns other
        /// services for their names.
        /// </summary>
        public object GetSystemService(string name) => name == NotificationService ? new NotificationManager() : null;

        public void StartActivity(Intent intent) => Phone.Start(intent);
    }

    public class ContentResolver { }

    public class ClipData { }

    [Flags]
    public enum ActivityFlags { FromBackground = 0x4, NoAnimation = 0x10000, ClearTop = 0x4000000 }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        internal readonly Type Component;
        readonly Bundle extras = new Bundle();

        public Intent(Context packageContext, Type type) { Component = type; }

        public string Action { get; internal set; }

        public Android.Net.Uri Data { get; internal set; }

        public Bundle Extras => extras.Map.Count == 0 ? null : extras;

        public Intent PutExtra(string name, int value) => Put(name, value);

        public Intent PutExtra(string name, long value) => Put(name, value);

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, IParcelable value) => Put(name, value);

        public Intent PutExtras(Bundle extras)
        {
            foreach (var extra in extras.Map)
                Put(extra.Key, extra.Value);
            return this;
        }

        /// <summary>
        /// The flags are dropped in this stub, while Android keeps them on the intent and applies
        /// them when it starts the activity.
        /// </summary>
        public Intent AddFlags(ActivityFlags flags) => this;

        public int GetIntExtra(string name, int defaultValue) => extras.Map.GetValueOrDefault(name) is int value ? value : defaultValue;

        public long GetLongExtra(string name, long defaultValue) => extras.Map.GetValueOrDefault(name) is long value ? value : defaultValue;

        public string GetStringExtra(string name) => extras.GetString(name);

        public IParcelable GetParcelableExtra(string name) => extras.Map.GetValueOrDefault(name) as IParcelable;

        internal Intent Copy() => new Intent(null, Component) { Action = Action, Data = Data }.PutExtras(extras);

        public override string ToString() => $"{Data} {string.Join(" ", extras.Map.Select(e => $"{e.Key}={e.Value}"))}".Trim();

        Intent Put(string name, object value)
        {
            extras.Map[name] = value;
            return this;
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { Multiple, SingleTop }

    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label, Theme;
        public bool MainLauncher, Exported, NoHistory;
        public LaunchMode LaunchMode;
        public ConfigChanges ConfigurationChanges;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }

        public string[] Actions, Categories;
        public string DataScheme, DataHost;
        public bool AutoVerify;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute
    {
        public bool Exported;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BroadcastReceiverAttribute : Attribute
    {
        public bool Exported, Enabled;
    }

    public class Application
    {
        public static Context Context { get; } = new Context();
    }

    public class Activity : Context
    {
        public Intent Intent { get; set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnResume() { }

        protected virtual void OnNewIntent(Intent intent) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults) { }

        internal void Create()
        {
            OnCreate(null);
            OnResume();
        }

        internal void NewIntent(Intent intent) => OnNewIntent(intent);
    }

    public class Service : Context { }

    public enum NotificationImportance { Default = 3, High = 4 }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    public class NotificationManager
    {
        /// <summary>
        /// Creating a channel again replaces it whole in this stub, while on Android an existing
        /// channel keeps most of its settings and only some, such as its name, are updated.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel)
        {
            Phone.Channels[channel.Id] = channel;
            Phone.Print($"channel {channel.Id} {channel.Name} ({channel.Importance})");
        }
    }

    public class Notification
    {
        public string ChannelId, Title, Text, SubText;
        public int SmallIcon;
        public bool AutoCancel, Colorized;
        public Color Color;
        public Bitmap LargeIcon;
        public AndroidX.Core.App.NotificationCompat.Style Style;
        public PendingIntent ContentIntent;
        public readonly List<(string Title, PendingIntent Intent)> Actions = new List<(string, PendingIntent)>();

        public override string ToString() => $"[{ChannelId}] {Title}: {Text} | {SubText} | {Color} | icon {SmallIcon}"
            + (LargeIcon == null ? "" : $" | large icon {LargeIcon}") + (Style == null ? "" : $" | {Style}")
            + $" | tap: {ContentIntent}" + string.Concat(Actions.Select((a, i) => $" | button {i + 1} {a.Title}: {a.Intent}"));
    }

    [Flags]
    public enum PendingIntentFlags { Immutable = 0x4000000 }

    /// <summary>
    /// Keeps a copy of its intent and the package that made it; sending it starts the activity or has the receiver take
    /// the broadcast.
    /// </summary>
    public class PendingIntent : IParcelable
    {
        Intent intent;
        bool broadcast;

        public string CreatorPackage { get; private set; }

        /// <summary>
        /// requestCode and flags are ignored, and each call makes a separate copy. On Android, a
        /// request code and intent equal to an existing one, with extras not compared, give that
        /// PendingIntent with its first extras unless flags say otherwise.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
            => new PendingIntent { intent = intent.Copy(), CreatorPackage = context.PackageName };

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
            => new PendingIntent { intent = intent.Copy(), broadcast = true, CreatorPackage = context.PackageName };

        internal void Send()
        {
            if (broadcast)
                ((BroadcastReceiver)Activator.CreateInstance(intent.Component)).OnReceive(Application.Context, intent.Copy());
            else
                Phone.Start(intent.Copy());
        }

        public override string ToString() => $"{intent.Component.Name} {intent}".Trim();
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public int Argb;

        /// <summary>
        /// Only the hex forms are read, and the first character is skipped without a check, while
        /// Android also accepts color names such as red.
        /// </summary>
        public static Color ParseColor(string colorString)
        {
            var argb = Convert.ToUInt32(colorString.Substring(1), 16);
            return new Color { Argb = (int)(colorString.Length == 7 ? argb | 0xff000000 : argb) };
        }

        public override string ToString() => $"#{Argb:x8}";
    }

    public class Bitmap
    {
        public byte[] Bytes;

        public override string ToString() => $"{Bytes.Length} bytes";
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// The bytes are kept undecoded, so any data gives a Bitmap, while Android decodes the
        /// image and returns null when it cannot.
        /// </summary>
        public static Bitmap DecodeStream(Stream stream)
        {
            var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            return new Bitmap { Bytes = bytes.ToArray() };
        }
    }
}

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)]
    public class JavascriptInterfaceAttribute : Attribute { }

    public interface IValueCallback { }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageFinished(WebView view, string url) { }
    }

    public class WebView : Java.Lang.Object
    {
        WebViewClient client;
        readonly Dictionary<string, Java.Lang.Object> interfaces = new Dictionary<string, Java.Lang.Object>();

        public WebView(Context context) { Phone.WebView = this; }

        public string Url { get; private set; }

        public List<string> Scripts { get; } = new List<string>();

        public static void SetWebContentsDebuggingEnabled(bool enabled) { }

        public void SetWebViewClient(WebViewClient client) => this.client = client;

        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) => interfaces[interfaceName] = obj;

        public void RemoveJavascriptInterface(string name) => interfaces.Remove(name);

        /// <summary>
        /// Nothing is fetched in this stub, and OnPageFinished runs at once inside LoadUrl, while
        /// Android loads the page asynchronously and reports it finished later.
        /// </summary>
        public void LoadUrl(string url)
        {
            Url = url;
            if (url == "")
                return;
            Phone.Print("load " + url);
            client?.OnPageFinished(this, url);
        }

        /// <summary>
        /// The script is only recorded and printed, and the callback is never called, while Android
        /// runs the script in the page and passes its result to the callback.
        /// </summary>
        public void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            Scripts.Add(script);
            Phone.Print("script " + script);
        }

        /// <summary>
        /// The page calls a method of a JavaScript interface by its exported name.
        /// </summary>
        public void Call(string interfaceName, string method, params object[] args)
        {
            var obj = interfaces[interfaceName];
            obj.GetType().GetMethods().Single(m => m.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name == method)
                .Invoke(obj, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short, Long }

    public class Toast
    {
        string text;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };

        public void Show()
        {
            Phone.Toasts.Add(text);
            Phone.Print("toast " + text);
        }
    }
}
