/*
 * Handles taps on notification actions. If the intent carries a positive messageId, it starts a
 * request that marks that message as read on the backend and shows any error in a toast. It then
 * shows a toast that depends on the action extra, keeping an https action in Config.LaunchURL.
 * Last, it cancels the notification whose id came in nID.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using System;
using Xamarin.Essentials;
using static Android.Provider.Settings;
using System.Net;

namespace MitaRo.Droid
{
    [BroadcastReceiver(Exported = false, Enabled = true)]
    public class Receiver1 : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            var notificationId = intent.GetIntExtra("nID", 0);
            var messageId = intent.GetLongExtra("messageId", 0);

            // A missing messageId reads as 0, so the read request is skipped.
            if (messageId > 0)
            {
                try
                {
                    using (WebClient wc = new WebClient())
                    {
                        var uri = new Uri(Config.BackendServiceEndpoint + "service/alertas?a=lido-app&id=" + messageId);

                        // Network errors arrive here after the download ends, while the catch
                        // below only sees failures thrown when the request starts, such as a
                        // malformed Uri.
                        wc.DownloadStringCompleted += delegate (object sender, DownloadStringCompletedEventArgs args)
                        {
                            if (args.Cancelled == false)
                            {
                                if (args.Error != null)
                                {
                                    Toast.MakeText(context, args.Error.Message, ToastLength.Long).Show();
                                }
                            }
                        };

                        wc.DownloadStringAsync(uri);
                    }
                }
                catch (Exception error)
                {
                    Toast.MakeText(context, error.Message, ToastLength.Long).Show();
                }
            }

            var action = intent.GetStringExtra("action");
            if (action == "MarkAsRead")
            {
                Toast.MakeText(context, "Marcada como lida!", ToastLength.Short).Show();
            }
            else
            {
                action = intent.GetStringExtra("action");
                // A null action fails this test and falls to the else branch, which shows only the
                // plain text.
                if (action?.IndexOf("https://") == 0)
                {
                    Config.LaunchURL = action;
                    Toast.MakeText(context, "Carregando...", ToastLength.Long).Show();
                }
                else Toast.MakeText(context, "Carregando..." + action, ToastLength.Long).Show();
            }

            var manager = NotificationManagerCompat.From(context);
            // A missing nID reads as 0, so notification id 0 is cancelled.
            manager.Cancel(notificationId);
        }
    }
}
