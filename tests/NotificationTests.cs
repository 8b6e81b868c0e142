using System.Linq;
using System.Net;
using System.Threading;
using Android;
using Android.App;
using Android.Content;
using AndroidX.Core.App;
using MitaRo.Droid;
using Newtonsoft.Json;
using Xunit;

namespace MitaRo.Tests
{
    public class NotificationTests : DeviceTest
    {
        static readonly string Image = ServeImage();

        static string ServeImage()
        {
            var prefix = $"http://127.0.0.1:{FreePort()}/";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var context = listener.GetContext();
                    context.Response.OutputStream.Write(new byte[] { 1, 2, 3 });
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            // Any path on this listener returns the same three bytes, so the file name is never
            // checked.
            return prefix + "image.png";
        }

        static string Button(object button) => JsonConvert.SerializeObject(button);

        [Fact]
        public void MessageBecomesTheNotificationItDescribes()
        {
            var n = Phone.Notifications[Push(new { content = "Chega hoje", subtitle = "Pedido 7", categoryID = "L03", icon = Image,
                action1 = Button(new { text = "Abrir" }), action2 = Button(new { text = "Lida" }) })];

            // Title and text are the fixed "Pedido" and "Saiu" that Push sends; categoryID L03
            // picks the channel and subtitle becomes the subtext.
            Assert.Equal("L03 Pedido Saiu Pedido 7", $"{n.ChannelId} {n.Title} {n.Text} {n.SubText}");
            Assert.Equal(Resource.Drawable.icon_tornenia, n.SmallIcon);
            // unchecked is needed because 0xff62cdba is above int.MaxValue; the cast keeps its 32
            // bits as a negative int.
            Assert.Equal(unchecked((int)0xff62cdba), n.Color.Argb);
            Assert.True(n.AutoCancel && n.Colorized);
            Assert.Equal(new byte[] { 1, 2, 3 }, n.LargeIcon.Bytes);
            Assert.Equal("Chega hoje", ((NotificationCompat.BigTextStyle)n.Style).Text);
            Assert.Equal(new[] { "Abrir", "Lida" }, n.Actions.Select(a => a.Title));
            Assert.Same(n.ContentIntent, n.Actions[0].Intent);
        }

        [Fact]
        public void ButtonsWithoutLinkReachTheReceiver()
        {
            var content = new { messageId = 45, action1 = Button(new { text = "Abrir" }), action2 = Button(new { text = "Lida" }) };

            // Button 2 marks message 45 read as "lido-app", toasts and clears the notification;
            // button 1, with no link, toasts "Carregando..." followed by "Open" and also clears
            // it.
            Phone.Tap(Push(content), 2);
            Eventually(() => Server.Read.TryGetValue(45, out var how) && how == "lido-app");
            Assert.Equal("Marcada como lida!", Phone.Toasts[^1]);
            Assert.Empty(Phone.Notifications);

            Phone.Tap(Push(content), 1);
            Assert.Equal("Carregando...Open", Phone.Toasts[^1]);
            Assert.Empty(Phone.Notifications);
        }

        [Fact]
        public void ChannelStyleIconAndButtonsFollowTheContent()
        {
            // No category: L01. An image that answers 200 wins over the text; an icon that does not is left out.
            var n = Phone.Notifications[Push(new { content = "Chega hoje", image = Image, icon = Endpoint + "none.png" })];
            Assert.Equal("L01", n.ChannelId);
            Assert.Equal(new byte[] { 1, 2, 3 }, ((NotificationCompat.BigPictureStyle)n.Style).Picture.Bytes);
            Assert.Null(n.LargeIcon);

            // A second button only with a first.
            Assert.Empty(Phone.Notifications[Push(new { action2 = Button(new { text = "Lida" }) })].Actions);

            // Content that is not JSON shows nothing.
            Phone.Notifications.Clear();
            // SerializeObject makes "nada" a quoted JSON string rather than an object with fields,
            // and the JsonException raised for it comes straight out of Push.
            Assert.ThrowsAny<JsonException>(() => Push("nada"));
            Assert.Empty(Phone.Notifications);
        }

        [Fact]
        public void ReceiverKeepsAnHttpsActionAsLaunchUrlOnlyFromTheApp()
        {
            var intent = new Intent(Application.Context, typeof(Receiver1)).PutExtra("action", "https://members.example/novo");
            // Delivered through Phone.Broadcast the https action is not kept and no toast appears;
            // calling OnReceive directly below sets LaunchURL and toasts "Carregando...".
            Phone.Broadcast(intent);
            Assert.NotEqual("https://members.example/novo", Config.LaunchURL);
            Assert.Empty(Phone.Toasts);

            new Receiver1().OnReceive(Application.Context, intent);
            Assert.Equal("https://members.example/novo", Config.LaunchURL);
            Assert.Equal("Carregando...", Phone.Toasts[^1]);

            new Receiver1().OnReceive(Application.Context, new Intent(Application.Context, typeof(Receiver1)));
            Assert.Equal("Carregando...", Phone.Toasts[^1]);
        }
    }
}
