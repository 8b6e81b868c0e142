// The device, the host's part: points the app at the members' server given as the first argument and reads one
// command a line: launch, open <url>, push <json>, tap <id> [1|2], js <data>, answer allow|deny.
using System;
using System.Collections.Generic;
using System.Threading;
using Android;
using MitaRo;
using MitaRo.Droid;
using Newtonsoft.Json;

if (args.Length > 0)
    Config.BackendServiceEndpoint = args[0];
Phone.Install(typeof(MainActivity).Assembly);
string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Trim().Split(' ', 2);
    var rest = words.Length > 1 ? words[1] : "";
    try
    {
        switch (words[0])
        {
            case "launch":
                Phone.Launch();
                Thread.Sleep(300); // until the splash has handed on
                break;
            case "open":
                Phone.Open(rest);
                break;
            case "push":
                Phone.Push(JsonConvert.DeserializeObject<Dictionary<string, string>>(rest));
                break;
            case "tap":
                var tap = rest.Split(' ');
                Phone.Tap(int.Parse(tap[0]), tap.Length > 1 ? int.Parse(tap[1]) : 0);
                break;
            case "js":
                Phone.WebView.Call("jsBridge", "invokeAction", rest);
                break;
            case "answer":
                Phone.Answer = rest == "allow";
                break;
            default:
                Console.WriteLine("commands: launch, open <url>, push <json>, tap <id> [1|2], js <data>, answer allow|deny");
                break;
        }
    }
    catch (Exception e)
    {
        Console.WriteLine("error: " + e.Message);
    }
}
Thread.Sleep(500); // the calls to the server still under way
