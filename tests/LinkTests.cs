using Android;
using Android.App;
using Android.Content;
using MitaRo.Droid;
using Newtonsoft.Json;
using Xunit;

namespace MitaRo.Tests
{
    public class LinkTests : DeviceTest
    {
        [Fact]
        public void MembersLinkLoadsItsPathOnTheServer()
        {
            // The members host is replaced by the server endpoint and the path is kept, so
            // /pedidos/7 loads Endpoint + "pedidos/7".
            Phone.Open("https://members.example/pedidos/7");

            Assert.IsType<MainActivity>(Phone.Top);
            Assert.Equal(Endpoint + "pedidos/7", Phone.WebView.Url);
        }

        [Fact]
        public void TapOnTopLoadsTheLinkOrRunsTheScriptAndReportsRead()
        {
            Launch();

            Phone.Tap(Push(new { link = "https://members.example/promo", messageId = 41 }));
            Assert.Equal("https://members.example/promo", Phone.WebView.Url);
            Eventually(() => Server.Read.TryGetValue(41, out var how) && how == "lido");

            Phone.Tap(Push(new { link = "JS:abrir(2)", messageId = 42 }));
            // A link starting with "JS:" is run as script with the prefix removed, so the last
            // script is "abrir(2)" and the URL stays on the promo page.
            Assert.Equal("abrir(2)", Phone.WebView.Scripts[^1]);
            Eventually(() => Server.Read.ContainsKey(42));

            // Another app's action is not taken.
            Application.Context.StartActivity(new Intent(Application.Context, typeof(MainActivity)).PutExtra("action", "JS:abrir(3)"));
            Application.Context.StartActivity(new Intent(Application.Context, typeof(MainActivity)).PutExtra("action", "https://example.com/"));
            Assert.Equal("abrir(2)", Phone.WebView.Scripts[^1]);
            Assert.Equal("https://members.example/promo", Phone.WebView.Url);
        }

        [Fact]
        public void StartFromTapOrIntentHandlesItsExtras()
        {
            // Another app's action is not taken.
            Application.Context.StartActivity(new Intent(Application.Context, typeof(MainActivity)).PutExtra("messageId", 43L).PutExtra("action", "https://example.com/"));
            // The messageId extra is still reported read, as "lido-app", while the https action is
            // dropped and the page is the launch URL.
            Eventually(() => Server.Read.TryGetValue(43, out var how) && how == "lido-app");
            Assert.StartsWith(Config.LaunchURL + "?js=", Phone.WebView.Url);

            Phone.Top = null; // the app is closed
            // A button with a link does not cancel its notification: nID does.
            var id = Push(new { link = "https://members.example/promo", action1 = JsonConvert.SerializeObject(new { text = "Ver", link = "x" }) });
            // The second argument picks a button counted from 1, so this taps "Ver".
            Phone.Tap(id, 1);
            Assert.Empty(Phone.Notifications);
            Assert.Equal("https://members.example/promo", Phone.WebView.Url);

            Phone.Top = null; // the splash hands its extras on
            Application.Context.StartActivity(new Intent(Application.Context, typeof(SplashActivity)).PutExtra("messageId", 44L));
            Eventually(() => Server.Read.ContainsKey(44));
        }
    }
}
