using MitaRo;
using MitaRo.Services;
using MitaRo.Droid.Services;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Tasks;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;
using Firebase;
using Firebase.Messaging;
using Newtonsoft.Json;
using Plugin.Media;
using System;
using System.Net;
using static Android.Content.ClipData;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Platform = Xamarin.Essentials.Platform;
using Application = Xamarin.Forms.Application;

namespace MitaRo.Droid
{
    [Activity(
        Label = "MitaRo",
        LaunchMode = LaunchMode.SingleTop,
        Theme = "@style/MainTheme",
        MainLauncher = false,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,
        Exported = true
    )]
    [IntentFilter(new[] { Intent.ActionView },
    Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
    DataScheme = "https",
    DataHost = "members.example",
    AutoVerify = true)]
    [IntentFilter(new[] { Intent.ActionView },
    Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
    DataScheme = "http",
    DataHost = "members.example",
    AutoVerify = true)]
    public class MainActivity : FormsAppCompatActivity, IOnSuccessListener
    {
        public static MainActivity MainActivityInstance { get; private set; }
        internal static readonly int NOTIFICATION_ID = 0;
        private IDeviceInstallationService _deviceInstallationService;
        private IDeviceInstallationService DeviceInstallationService => _deviceInstallationService ?? (_deviceInstallationService = ServiceContainer.Resolve<IDeviceInstallationService>());

        protected override void OnCreate(Bundle savedInstanceState)
        {
#if DEBUG
            Android.Webkit.WebView.SetWebContentsDebuggingEnabled(true);
#endif
            base.OnCreate(savedInstanceState);
            MainActivityInstance = this;

            Bootstrap.Begin(() => new DeviceInstallationService());
            ServiceContainer.Register<IPostNotificationPermissionService>(() => new PostNotificationPermissionService());

            FirebaseApp.InitializeApp(this);
            Xamarin.Forms.Platform.Android.AppLinks.AndroidAppLinks.Init(this);

            if (DeviceInstallationService.NotificationsSupported)
            {
                try
                {
                    FirebaseMessaging.Instance.DeleteToken();
                }
                catch (Exception ex)
                {
                    // nada a tratar
                }
                FirebaseMessaging.Instance.GetToken().AddOnSuccessListener(this);
                CreateNotificationChannel();
            }

            CrossMedia.Current.Initialize();
            Platform.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);

            // App Links
            var data = Intent?.Data;

            string deepLink = data?.EncodedAuthority ?? "";
            if (deepLink == "members.example")
            {
                string path = data?.Path ?? "";
                deepLink = Config.BackendServiceEndpoint + (path.Length > 0 ? path.Substring(1) : path);
            }

            string action = string.Empty;

            if (Intent.Extras != null)
            {
                foreach (var key in Intent.Extras.KeySet())
                {
                    if (key != null)
                    {
                        switch (key)
                        {
                            case "nID":
                                {
                                    var notificationId = Intent.GetIntExtra("nID", 0);
                                    var manager = NotificationManagerCompat.From(this);
                                    manager.Cancel(notificationId);
                                } break;
                            case "action":
                                if (FromThisApp(Intent))
                                    action = Intent.Extras.GetString("action");
                                break;
                            case "messageId":
                                {
                                    try
                                    {
                                        using (WebClient wc = new WebClient())
                                        {
                                            var uri = new Uri(Config.BackendServiceEndpoint + "service/alertas?a=lido-app&id=" + Intent.GetLongExtra("messageId", 0));
                                            wc.DownloadStringAsync(uri);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Android.Widget.Toast.MakeText(this, ex.Message, Android.Widget.ToastLength.Long).Show();
                                    }
                                }
                                break;
                        }
                    }
                }
            }

            LoadApplication(new App());

            if (deepLink.Length > 0) {
                action = deepLink;
            }
            else if (action == string.Empty) {
                action = Config.LaunchURL + "?js=" + WebUtility.UrlEncode(JsonConvert.SerializeObject(((MainPage)Application.Current.MainPage).cInfo));
            }

            if (((MainPage)Application.Current.MainPage).DeepLinkURL == string.Empty)
            {
                ((MainPage)Application.Current.MainPage).LaunchURL = action;
            }
            else
            {
                ((MainPage)Application.Current.MainPage).LaunchURL = ((MainPage)Application.Current.MainPage).DeepLinkURL;
                ((MainPage)Application.Current.MainPage).DeepLinkURL = string.Empty;
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            FirebaseMessaging.Instance.GetToken().AddOnSuccessListener(this);
        }


        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            if (intent != null && intent.Extras != null)
            {
                var launchURL = intent.GetStringExtra("action");
                if (launchURL != null && FromThisApp(intent))
                {
                    if (launchURL.IndexOf("JS:") == 0)
                    {
                        ((MainPage)Application.Current.MainPage).JSexecute = launchURL.Substring(3);
                    }
                    else
                    {
                        ((MainPage)Application.Current.MainPage).LaunchURL = launchURL;
                    }

                    try
                    {
                        var jObj = Newtonsoft.Json.Linq.JObject.Parse(intent.GetStringExtra("content"));
                        long messageId = jObj.Value<long>("messageId");
                        using (WebClient wc = new WebClient())
                        {
                            var uri = new Uri(Config.BackendServiceEndpoint + "service/alertas?a=lido&id=" + messageId.ToString());
                            wc.DownloadStringAsync(uri);
                        }
                    }
                    catch {}
                }
            }
        }

        // Only the app's own notifications carry a PendingIntent that the app made, so no other app can hand it an action.
        bool FromThisApp(Intent intent) => (intent.GetParcelableExtra("origin") as PendingIntent)?.CreatorPackage == PackageName;

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public void OnSuccess(Java.Lang.Object result)
        {
            DeviceInstallationService.Token = result.ToString();
        }

        // Create the NotificationChannel, but only on API 26+ because
        // the NotificationChannel class is new and not in the support library
        private void CreateNotificationChannel()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            NotificationChannel channel;
            NotificationManager notificationManager = (NotificationManager)GetSystemService(NotificationService);

            channel = new NotificationChannel("L01", "Informativos", NotificationImportance.High) { Description = "Informativos e novidades" };
            notificationManager.CreateNotificationChannel(channel);

            channel = new NotificationChannel("L02", "Campanhas", NotificationImportance.Default) { Description = "Informações sobre Campanhas" };
            notificationManager.CreateNotificationChannel(channel);

            channel = new NotificationChannel("L03", "Pedidos", NotificationImportance.High) { Description = "Situação dos pedidos" };
            notificationManager.CreateNotificationChannel(channel);
        }
    }
}
