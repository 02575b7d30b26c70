/*
 * Exercises the SMAAPI client against one in-process SMAAPIService that listens on two loopback
 * addresses, one for each base URL. Each test makes calls, then takes the service's printed lines
 * one at a time and compares each with the expected URL, route, path segments and body. xUnit
 * builds a new class instance for each test, so the constructor resets both environment variables
 * before every test and undoes the change the console test makes.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace ZalroNor
{
    // One class, so that its tests never run side by side: they share the process's environment
    // and console.
    public class SMAAPITests
    {
        /// <summary>
        /// Static fields initialize in textual order, so both URLs exist before Service is built.
        /// That one service and its Received queue serve every test, so a test must take exactly
        /// the lines its calls produce, or a later test reads a leftover line.
        /// </summary>
        private static readonly string InsideURL = "http://127.0.0.1:" + FreePort() + "/SMAAPI/";
        private static readonly string OutsideURL = "http://127.0.0.1:" + FreePort() + "/";
        private static readonly SMAAPIService Service = new SMAAPIService(InsideURL, OutsideURL);

        public SMAAPITests()
        {
            Environment.SetEnvironmentVariable("SMAAPI_INSIDE_URL", InsideURL);
            Environment.SetEnvironmentVariable("SMAAPI_OUTSIDE_URL", OutsideURL);
        }

        /// <summary>
        /// Binding to port 0 lets the system pick an unused port, and the listener is stopped at
        /// once so the port is free for the service to take.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string NextReceived()
        {
            string line;
            // Waits up to 10000 ms, because the post can reach the service after the client call
            // has returned.
            Assert.True(Service.Received.TryTake(out line, 10000), "the service received no call");
            return line;
        }

        [Fact]
        public void InsideAndOutsideChooseTheBaseAddress()
        {
            SMAAPI.InsideAPI.login("app1", "alice");
            Assert.Equal(InsideURL + "login [app1, alice] body: ", NextReceived());
            SMAAPI.OutsideAPI.login("app1", "alice");
            Assert.Equal(OutsideURL + "login [app1, alice] body: ", NextReceived());

            var api = SMAAPI.InsideAPI;
            // The flag is changed on this instance only: the next InsideAPI access posts to the
            // inside address again.
            api.UseInsideURL = false;
            api.login("app1", "bob");
            Assert.Equal(OutsideURL + "login [app1, bob] body: ", NextReceived());
            SMAAPI.InsideAPI.login("app1", "carol");
            Assert.Equal(InsideURL + "login [app1, carol] body: ", NextReceived());
        }

        [Fact]
        public void LoginPostsAppAndUserWithAnEmptyBody()
        {
            SMAAPI.OutsideAPI.login("app2", "dave");
            Assert.Equal(OutsideURL + "login [app2, dave] body: ", NextReceived());
        }

        [Fact]
        public void RestApiCallPostsTheCallAsBody()
        {
            SMAAPI.InsideAPI.restApiCall("app1", "GET /orders/42");
            Assert.Equal(InsideURL + "restapicall [app1] body: GET /orders/42", NextReceived());
        }

        [Fact]
        public void SuspiciousActivityPostsTheActivityAndMessage()
        {
            SMAAPI.InsideAPI.suspiciousActivity("app1", "act7", "three failed logins");
            Assert.Equal(InsideURL + "susact [app1, act7] body: three failed logins", NextReceived());
        }

        [Fact]
        public void FatalErrorPostsItsFourSegmentsInOrder()
        {
            SMAAPI.InsideAPI.fatalError("app1", "alice", "menu3", "save", "disk full");
            Assert.Equal(InsideURL + "fatal [app1, alice, menu3, save] body: disk full", NextReceived());
        }

        [Fact]
        public void AFailedRequestIsWrittenToTheConsole()
        {
            // A fresh port with nothing listening on it makes the outside post fail.
            Environment.SetEnvironmentVariable("SMAAPI_OUTSIDE_URL", "http://127.0.0.1:" + FreePort() + "/");
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            // Console.Out is now a synchronized wrapper that writes under a lock on itself; read
            // under the same lock, so that the background write never runs beside the read.
            var synced = Console.Out;
            try
            {
                SMAAPI.OutsideAPI.login("app1", "alice");
                // Polls for up to 10 seconds for the exception name; on timeout the captured
                // output becomes the failure message.
                Assert.True(SpinWait.SpinUntil(() => { lock (synced) { return output.ToString().Contains("System.Net.WebException"); } }, 10000), output.ToString());
            }
            finally
            {
                Console.SetOut(console);
            }
        }
    }
}
