using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Android;
using MitaRo.Droid;
using Newtonsoft.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MitaRo.Tests
{
    /// <summary>
    /// Each test gets a new device with the app installed and not running, pointed at the server stand-in on loopback.
    /// </summary>
    public abstract class DeviceTest
    {
        protected static readonly string Endpoint = $"http://127.0.0.1:{FreePort()}/";
        protected static readonly Backend.Server Server = new Backend.Server(Endpoint);

        protected DeviceTest()
        {
            Config.BackendServiceEndpoint = Endpoint;
            Phone.Install(typeof(MainActivity).Assembly);
        }

        protected static MainPage Page => (MainPage)Xamarin.Forms.Application.Current.MainPage;

        protected static void Launch()
        {
            Phone.Launch();
            Thread.Sleep(300); // until the splash has handed on
        }

        /// <summary>
        /// FCM delivers a data message whose content is the JSON of content; returns the new notification's id.
        /// </summary>
        protected static int Push(object content)
        {
            Phone.Push(new Dictionary<string, string> { ["title"] = "Pedido", ["body"] = "Saiu", ["content"] = JsonConvert.SerializeObject(content) });
            return Phone.Notifications.Keys.Max();
        }

        protected static void Eventually(Func<bool> condition) => Assert.True(SpinWait.SpinUntil(condition, 5000));

        protected static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
