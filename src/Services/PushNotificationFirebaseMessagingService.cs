/*
 * Receives Firebase Messaging callbacks and turns each data message into a local Android
 * notification. OnNewToken stores the new token on the device installation service and starts a
 * registration refresh. OnMessageReceived passes the message's data map to SendNotification, which
 * reads plain keys and a JSON "content" payload. From these it builds a notification with an
 * optional downloaded icon and picture, long text, and up to two buttons, each either broadcasting
 * to Receiver1 or opening MainActivity with the message data as extras. NotificationID hands out
 * increasing ids, so each notification is posted separately.
 */
using AndroidX.Core.App;
using Android.Content;
using Firebase.Messaging;
using MitaRo.Services;
using System;
using System.Collections.Generic;
using Android.App;
using Newtonsoft.Json;
using Java.Net;
using Android.Graphics;
using Newtonsoft.Json.Linq;

namespace MitaRo.Droid.Services
{
    [Service(Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class PushNotificationFirebaseMessagingService : FirebaseMessagingService
    {
        INotificationRegistrationService _notificationRegistrationService;
        // Resolved from the ServiceContainer on first use and then cached in the field.
        INotificationRegistrationService NotificationRegistrationService
            => _notificationRegistrationService ?? (_notificationRegistrationService = ServiceContainer.Resolve<INotificationRegistrationService>());

        IDeviceInstallationService _deviceInstallationService;
        IDeviceInstallationService DeviceInstallationService
            => _deviceInstallationService ?? (_deviceInstallationService = ServiceContainer.Resolve<IDeviceInstallationService>());

        private void SendNotification(IDictionary<string, string> data)
        {
            // The same id is used for the Notify call, the "nID" extras and the pending-intent
            // request codes, which ties taps and buttons to this notification.
            int notificationID = NotificationID.getID();

            string title = null;
            string message = null;

            string content = null;
            string subtitle = null;
            string category = null;
            string link = null;
            long messageId = 0;

            string iconURL = null;
            string imageURL = null;

            JObject action1 = null;
            JObject action2 = null;

            // Tap target for MainActivity; the message data is added to it as extras while the
            // keys are read below.
            Intent notificationIntent = new Intent(this, typeof(MainActivity));
            notificationIntent.PutExtra("nID", notificationID);
            // A separate immutable pending intent to MainActivity travels along as the "origin"
            // extra.
            notificationIntent.PutExtra("origin", PendingIntent.GetActivity(this, 0, new Intent(this, typeof(MainActivity)), PendingIntentFlags.Immutable));
            notificationIntent.AddFlags(ActivityFlags.ClearTop).AddFlags(ActivityFlags.FromBackground);

            // Every key, recognised or not, is copied into the intent extras after the switch, so
            // MainActivity receives the raw data map.
            foreach (var key in data.Keys)
            {
                switch (key)
                {
                    case "title":
                        title = data[key];
                        break;
                    case "body":
                        message = data[key];
                        break;
                    case "content":
                        // The content value must be a JSON object, or parsing throws; any field
                        // missing from it leaves its variable null, or 0 for messageId.
                        JObject contentJson = JObject.Parse(data[key]);

                        if (contentJson.TryGetValue("content", out JToken contentToken))
                        {
                            content = contentToken.Value<string>();
                        }
                        if (contentJson.TryGetValue("subtitle", out contentToken))
                        {
                            subtitle = contentToken.Value<string>();
                        }
                        if (contentJson.TryGetValue("link", out contentToken))
                        {
                            link = contentToken.Value<string>();
                        }
                        if (contentJson.TryGetValue("icon", out contentToken))
                        {
                            iconURL = contentToken.Value<string>();
                        }
                        if (contentJson.TryGetValue("image", out contentToken))
                        {
                            imageURL = contentToken.Value<string>();
                        }
                        if (contentJson.TryGetValue("categoryID", out contentToken))
                        {
                            category = contentToken.Value<string>();
                        }
                        if (contentJson.TryGetValue("messageId", out contentToken))
                        {
                            messageId = contentToken.Value<long>();
                        }
                        if (contentJson.TryGetValue("action1", out contentToken))
                        {
                            // action1 and action2 are JSON strings nested inside the content JSON,
                            // so each is parsed a second time; only its "text" field and the
                            // presence of a "link" field are used.
                            action1 = JObject.Parse(contentToken.Value<string>());
                        }
                        if (contentJson.TryGetValue("action2", out contentToken))
                        {
                            action2 = JObject.Parse(contentToken.Value<string>());
                        }
                        break;
                }
                notificationIntent.PutExtra(key, data[key]);
            }


            // The first button will open the app
            // and the second one will be verified by the app
            // button1

            NotificationCompat.Builder notificationBuilder = new NotificationCompat.Builder(this, category ?? "L01")
                .SetSmallIcon(Resource.Drawable.icon_tornenia)
                .SetContentTitle(title ?? "")
                .SetContentText(message ?? "")
                .SetAutoCancel(true) // this dissmiss the notification after click
                .SetColor(Color.ParseColor("#62cdba"))
                .SetSubText(subtitle ?? "")
                .SetColorized(true);


            // The icon is fetched synchronously over HTTP inside this method; only a 200 response
            // is decoded into the large icon, and any other status leaves the notification without
            // one.
            if (iconURL != null)
            {
                URL newURL = new URL(iconURL);
                HttpURLConnection connection = (HttpURLConnection)newURL.OpenConnection();
                connection.Connect();

                if (connection.ResponseCode == HttpStatus.Ok)
                {
                    // add image to the notification
                    notificationBuilder.SetLargeIcon(BitmapFactory.DecodeStream(connection.InputStream));
                }

                connection.Disconnect();
            }

            // big image
            if (imageURL != null)
            {
                // A picture uses the big-picture style; because the long-text style is set only in
                // the else branch, content is not shown as expanded text when an image URL is
                // present.
                URL newURL = new URL(imageURL);
                HttpURLConnection connection = (HttpURLConnection)newURL.OpenConnection();
                connection.Connect();


                if (connection.ResponseCode == HttpStatus.Ok)
                {
                    // add image to the notification
                    notificationBuilder.SetStyle(
                        new NotificationCompat.BigPictureStyle().BigPicture(
                            BitmapFactory.DecodeStream(connection.InputStream)
                            ));
                }

                connection.Disconnect();
            }
            else
            {
                // With no image URL, content, if any, becomes the expanded long text.
                if (content != null)
                { //long text
                    notificationBuilder.SetStyle(
                           new NotificationCompat.BigTextStyle()
                           .BigText(content)
                           );
                }
            }

            var notificationManager = NotificationManagerCompat.From(this);
            // With action1 present, the tap and the first button share one pending intent; without
            // it, a tap opens MainActivity with link as the "action" extra, and action2 is
            // ignored.
            if (action1 != null)
            {
                // If action1 has no "link" field, the button broadcasts to Receiver1 with action
                // "Open"; if it has one, MainActivity opens with the "action" extra set from the
                // content-level link variable.
                PendingIntent pendingIntent;
                // intent to be triggered
                if (!action1.TryGetValue("link", out JToken token))
                {
                    // the intend will just trigger a BroadcastReceiver
                    Intent openIntent = new Intent(this, typeof(Receiver1));
                    openIntent.PutExtra("nID", notificationID);
                    openIntent.PutExtra("action", "Open");
                    // Request code notificationID keeps this broadcast distinct from those of
                    // other notifications.
                    pendingIntent = PendingIntent.GetBroadcast(this, notificationID, openIntent, PendingIntentFlags.Immutable);
                }
                else
                {
                    // this will open the main app to the right page defined by link.
                    notificationIntent.PutExtra("action", link);
                    pendingIntent = PendingIntent.GetActivity(this, notificationID, notificationIntent, PendingIntentFlags.Immutable);
                }


                notificationBuilder.SetContentIntent(
                        pendingIntent
                    )
                    .AddAction(0, action1.Value<string>("text"), pendingIntent);

                // action2 is only considered when action1 exists.
                if (action2 != null)
                {
                    PendingIntent secondPendingIntent;
                    if (!action2.TryGetValue("link", out token))
                    {
                        // button 2 - MarkAsRead
                        // the intend will just trigger a BroadcastReceiver

                        // this is just an example, adapt according to your needs
                        Intent markAsReadIntent = new Intent(this, typeof(Receiver1));
                        markAsReadIntent.PutExtra("nID", notificationID);
                        markAsReadIntent.PutExtra("messageId", messageId);
                        markAsReadIntent.PutExtra("action", "MarkAsRead");

                        // The negated request code separates this broadcast from action1's
                        // broadcast for the same notification; for id 7, Open uses 7 and
                        // MarkAsRead uses -7. Equal codes on the same receiver would resolve to
                        // one existing pending intent with the first intent's extras.
                        secondPendingIntent = PendingIntent.GetBroadcast(this, -notificationID, markAsReadIntent, PendingIntentFlags.Immutable);
                    }
                    else
                    {
                        notificationIntent.PutExtra("action", link);
                        // When action1 also opened the activity, this uses the same intent and
                        // request code, so both buttons resolve to the same pending intent.
                        secondPendingIntent = PendingIntent.GetActivity(this, notificationID, notificationIntent, PendingIntentFlags.Immutable);
                    }


                    notificationBuilder
                        .AddAction(0, action2.Value<string>("text"), secondPendingIntent);

                }
            }
            else
            {
                notificationIntent.PutExtra("action", link);

                notificationBuilder.SetContentIntent(
                        PendingIntent.GetActivity(this, notificationID, notificationIntent, PendingIntentFlags.Immutable)
                    );
            }

            // Posting under a fresh id adds a new notification instead of replacing an earlier
            // one.
            notificationManager.Notify(notificationID, notificationBuilder.Build());
        }

        public override void OnNewToken(string token)
        {
            // The token is set before the refresh starts, so anything reading it during the
            // refresh sees the new value; a fault in the refresh is rethrown inside the
            // continuation, not to this callback.
            DeviceInstallationService.Token = token;

            // Get hold of the registration manager
            NotificationRegistrationService
                .RefreshRegistrationAsync()
                .ContinueWith    // RefreshTokenAsync is asynchronous so let it run on its own and handle response when ready
                (task => { if (task.IsFaulted) throw task.Exception; }); // sample error handling
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            // Only the message's data map is used; its notification payload is not read here.
            SendNotification(message.Data);
        }
    }

    // To show more than one notification and without replacing them.
    // Unique ids are required.

    public class NotificationID
    {
        /// <summary>
        /// Static, so shared by all instances; ids start at 1 after each process start because
        /// IncrementAndGet returns the incremented value, and increments stay atomic under
        /// concurrent calls.
        /// </summary>
        private static Java.Util.Concurrent.Atomic.AtomicInteger counter = new Java.Util.Concurrent.Atomic.AtomicInteger(0);

        public static int getID()
        {
            return counter.IncrementAndGet();
        }
    }
}
