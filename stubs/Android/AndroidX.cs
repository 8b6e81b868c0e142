// Stand-in for Xamarin.AndroidX.AppCompat and Xamarin.AndroidX.Core: the activity base and the notification
// builder and manager that the app calls; the notifications go to the device in Phone.
using Android;
using Android.App;
using Android.Content;
using Android.Graphics;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity { }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public abstract class Style { }

        public class BigTextStyle : Style
        {
            public string Text;

            public BigTextStyle BigText(string cs)
            {
                Text = cs;
                return this;
            }

            public override string ToString() => "big text " + Text;
        }

        public class BigPictureStyle : Style
        {
            public Bitmap Picture;

            public BigPictureStyle BigPicture(Bitmap b)
            {
                Picture = b;
                return this;
            }

            public override string ToString() => "big picture " + Picture;
        }

        public class Builder
        {
            readonly Notification notification = new Notification();

            public Builder(Context context, string channelId) { notification.ChannelId = channelId; }

            public Builder SetSmallIcon(int icon) { notification.SmallIcon = icon; return this; }

            public Builder SetContentTitle(string title) { notification.Title = title; return this; }

            public Builder SetContentText(string text) { notification.Text = text; return this; }

            public Builder SetAutoCancel(bool autoCancel) { notification.AutoCancel = autoCancel; return this; }

            public Builder SetColor(Color argb) { notification.Color = argb; return this; }

            public Builder SetSubText(string text) { notification.SubText = text; return this; }

            public Builder SetColorized(bool colorize) { notification.Colorized = colorize; return this; }

            public Builder SetLargeIcon(Bitmap icon) { notification.LargeIcon = icon; return this; }

            public Builder SetStyle(Style style) { notification.Style = style; return this; }

            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }

            public Builder AddAction(int icon, string title, PendingIntent intent)
            {
                // The icon is dropped in this stub, unlike AndroidX, whose action keeps it.
                notification.Actions.Add((title, intent));
                return this;
            }

            /// <summary>
            /// Build returns the builder's single Notification, so later setter calls still change
            /// it, unlike AndroidX, which builds a new Notification on each call.
            /// </summary>
            public Notification Build() => notification;
        }
    }

    public class NotificationManagerCompat
    {
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

        public void Notify(int id, Notification notification) => Phone.Notify(id, notification);

        public void Cancel(int id) => Phone.Cancel(id);
    }
}
