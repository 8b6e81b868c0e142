// Stand-in for the members' server: it keeps which messages were read and the latest installation of each device,
// prints each, and answers as the app expects. `dotnet run --project stubs/Backend -- http://127.0.0.1:5080/`,
// or started in-process by tests.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public class Server
    {
        public readonly ConcurrentDictionary<long, string> Read = new ConcurrentDictionary<long, string>();
        public readonly ConcurrentDictionary<string, JObject> Installations = new ConcurrentDictionary<string, JObject>();
        readonly HttpListener listener = new HttpListener();

        public Server(string prefix)
        {
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
            new Server(prefix);
            Console.WriteLine("listening on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        void Serve()
        {
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    context.Response.StatusCode = Answer(context.Request);
                }
                catch (Exception)
                {
                    context.Response.StatusCode = 400;
                }
                context.Response.Close();
            }
        }

        int Answer(HttpListenerRequest request)
        {
            switch (request.HttpMethod + " " + request.Url.AbsolutePath)
            {
                case "GET /service/alertas":
                    var id = long.Parse(request.QueryString["id"]);
                    Read[id] = request.QueryString["a"];
                    Console.WriteLine($"alert {id} read ({Read[id]})");
                    return 200;
                case "PUT /api/notifications/installations":
                    var installation = JObject.Parse(new StreamReader(request.InputStream).ReadToEnd());
                    var installationId = (string)installation["installationId"];
                    if (string.IsNullOrEmpty(installationId) || string.IsNullOrEmpty((string)installation["pushChannel"]))
                        return 400;
                    Installations[installationId] = installation;
                    Console.WriteLine("installation " + installation.ToString(Formatting.None));
                    return 200;
                default:
                    return 404;
            }
        }
    }
}
