// A stand-in for the SMAAPI service, which cannot be had here. It takes the four routes that
// src/SMAAPI.cs posts to, prints one line for each call and answers 200; anything else gets 404.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace ZalroNor
{
    public class SMAAPIService
    {
        // Each route and the number of path segments that follow it.
        private static readonly Dictionary<string, int> Routes = new Dictionary<string, int>
        {
            { "login", 2 }, { "restapicall", 1 }, { "susact", 2 }, { "fatal", 4 }
        };

        /// <summary>
        /// The line printed for each call taken, in the order they came.
        /// </summary>
        public readonly BlockingCollection<string> Received = new BlockingCollection<string>();

        public SMAAPIService(params string[] baseAddresses)
        {
            foreach (var baseAddress in baseAddresses)
            {
                var listener = new HttpListener();
                listener.Prefixes.Add(baseAddress);
                listener.Start();
                new Thread(() => Serve(listener, baseAddress)) { IsBackground = true }.Start();
            }
        }

        private void Serve(HttpListener listener, string baseAddress)
        {
            var basePath = new Uri(baseAddress).AbsolutePath;
            while (true)
            {
                var context = listener.GetContext();
                var segments = context.Request.Url.AbsolutePath.Substring(basePath.Length).Split('/');
                int count;
                if (context.Request.HttpMethod == "POST" && Routes.TryGetValue(segments[0], out count) && segments.Length == count + 1)
                {
                    using (var reader = new StreamReader(context.Request.InputStream))
                    {
                        var line = string.Format("{0}{1} [{2}] body: {3}", baseAddress, segments[0], string.Join(", ", segments, 1, count), reader.ReadToEnd());
                        Console.Out.WriteLine(line);
                        Received.Add(line);
                    }
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }

        public static void Main(string[] args)
        {
            new SMAAPIService(args);
            Console.Out.WriteLine("SMAAPI stand-in listening on " + string.Join(" ", args));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
