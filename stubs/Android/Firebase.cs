// Stand-in for Xamarin.Firebase.Messaging (and Firebase's core): the token of the device in Phone, handed to the
// app's messaging service when a new one is issued, as FCM does.
using System;
using System.Collections.Generic;
using Android;
using Android.App;
using Android.Content;

namespace Firebase
{
    public class FirebaseApp
    {
        public static void InitializeApp(Context context) { }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessaging
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        public void DeleteToken() => Phone.Token = null;

        /// <summary>
        /// Gives the current token, issuing a new one when there is none.
        /// </summary>
        public Android.Gms.Tasks.Task GetToken()
        {
            if (Phone.Token == null)
            {
                Phone.Token = Guid.NewGuid().ToString("N");
                Phone.Print("fcm token " + Phone.Token);
                Phone.Service().OnNewToken(Phone.Token);
            }
            return new Android.Gms.Tasks.Task(Phone.Token);
        }
    }

    public class FirebaseMessagingService : Service
    {
        public virtual void OnNewToken(string token) { }

        public virtual void OnMessageReceived(RemoteMessage message) { }
    }

    public class RemoteMessage
    {
        public RemoteMessage(IDictionary<string, string> data) { Data = data; }

        public IDictionary<string, string> Data { get; }
    }
}
