using System;
using System.Threading;

namespace ZalroNor
{
    public class Program
    {
        // Usage: example inside|outside
        public static void Main(string[] args)
        {
            var api = (args.Length > 0 && args[0] == "outside") ? SMAAPI.OutsideAPI : SMAAPI.InsideAPI;
            Console.Out.WriteLine("Posting to " + api.SMAAPI_URL);

            api.login("app1", "alice");
            api.restApiCall("app1", "GET /orders/42");
            api.suspiciousActivity("app1", "act7", "three failed logins");
            api.fatalError("app1", "alice", "menu3", "save", "disk full");

            // The calls run in the background; give them time to print their outcome.
            Thread.Sleep(3000);
        }
    }
}
