/*
 * Sends HTTP POST notifications for logins, REST calls, suspicious activity and fatal errors to
 * one of two base addresses. InsideAPI and OutsideAPI pick the address, and SMAAPI_URL resolves it
 * on every request. Each method builds a route from its arguments, queues the work on a
 * thread-pool task, and returns at once. Any response or exception is only written to the console,
 * so callers never see a result or an error.
 */
using System;
using System.Threading.Tasks;

namespace ZalroNor
{
    public class SMAAPI
    {
        private const string SMAAPI_INSIDE_URL = "http://203.0.113.10/SMAAPI/";
        private const string SMAAPI_OUTSIDE_URL = "http://203.0.113.20:8092/";

        /// <summary>
        /// Each read builds a new instance, so changing UseInsideURL on one instance does not
        /// affect later reads of either property.
        /// </summary>
        public static SMAAPI InsideAPI { get { return new SMAAPI(true); } }
        public static SMAAPI OutsideAPI { get { return new SMAAPI(false); } }

        private bool mUseInsideURL = true;

        private SMAAPI(bool accessFromInsideNetwork)
        {
            mUseInsideURL = accessFromInsideNetwork;
        }

        /// <summary>
        /// SMAAPI_URL is read inside each queued task, so the address used follows this flag as it
        /// stands when the task runs, not when the method was called.
        /// </summary>
        public bool UseInsideURL
        {
            get { return mUseInsideURL; }
            set { mUseInsideURL = value; }
        }

        public string SMAAPI_URL
        {
            // Both base addresses end in '/', which the route formats below rely on; "login/a/u"
            // yields ".../SMAAPI/login/a/u" inside.
            // The environment variables of the same names, where set, stand in place of the constants.
            get { return (UseInsideURL ? Environment.GetEnvironmentVariable(nameof(SMAAPI_INSIDE_URL)) ?? SMAAPI_INSIDE_URL : Environment.GetEnvironmentVariable(nameof(SMAAPI_OUTSIDE_URL)) ?? SMAAPI_OUTSIDE_URL); }
        }

        public void login(string appid, string userid)
        {
            Task.Run(() =>
            {
                try
                {
                    // The arguments go into the path as given, without escaping.
                    var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(string.Format("{0}login/{1}/{2}", SMAAPI_URL, appid, userid));

                    request.Method = "POST";
                    request.ContentType = "text";
                    // No body is sent, so a zero length lets the POST complete without opening the
                    // request stream.
                    request.ContentLength = 0;

                    using (var response = request.GetResponse())
                    {
                        // Only the response object's ToString text is logged; its status and body
                        // are never read.
                        Console.Out.WriteLine(response);
                    }
                }
                catch (Exception e)
                {
                    // Failures end here, including error statuses that GetResponse raises as
                    // WebException, and nothing reaches the caller.
                    Console.Out.WriteLine(e);
                }
            }
                );
        }
        public void restApiCall(string appid, string apicall)
        {
            Task.Run(() =>
            {
                try
                {

                    var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(string.Format("{0}restapicall/{1}", SMAAPI_URL, appid));
                    // ASCII encoding turns each non-ASCII character into one '?' byte, so the byte
                    // count equals the character count. A null apicall throws inside the task and
                    // is logged below.
                    var data = System.Text.Encoding.ASCII.GetBytes(apicall);

                    request.Method = "POST";
                    request.ContentType = "text";
                    // The length must be set before GetRequestStream and must match the bytes
                    // written, or the request fails.
                    request.ContentLength = data.Length;

                    // Disposing the stream ends the body before GetResponse sends the request and
                    // waits for the reply.
                    using (var stream = request.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }

                    using (var response = request.GetResponse())
                    {
                        Console.Out.WriteLine(response);
                    }
                }
                catch (Exception e)
                {
                    Console.Out.WriteLine(e);
                }
            }
                );
        }
        public void suspiciousActivity(string appid, string activityID, String msg)
        {
            Task.Run(() =>
            {
                try
                {

                    // The activity ID becomes the last path segment, after the app ID.
                    var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(string.Format("{0}susact/{1}/{2}", SMAAPI_URL, appid, activityID));
                    var data = System.Text.Encoding.ASCII.GetBytes(msg);

                    request.Method = "POST";
                    request.ContentType = "text";
                    request.ContentLength = data.Length;

                    using (var stream = request.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }

                    using (var response = request.GetResponse())
                    {
                        Console.Out.WriteLine(response);
                    }
                }
                catch (Exception e)
                {
                    Console.Out.WriteLine(e);
                }
            }
                );
        }
        public void fatalError(String appid, String userid, String menuid, String actionid, String message)
        {
            Task.Run(() =>
            {
                try
                {

                    // With appid "a", userid "u", menuid "m" and actionid "x", the path after the
                    // base is "fatal/a/u/m/x".
                    var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(string.Format("{0}fatal/{1}/{2}/{3}/{4}", SMAAPI_URL, appid, userid, menuid, actionid));
                    // The message travels as the body; a null message throws here and is caught
                    // below.
                    var data = System.Text.Encoding.ASCII.GetBytes(message);

                    request.Method = "POST";
                    request.ContentType = "text";
                    request.ContentLength = data.Length;

                    using (var stream = request.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }

                    using (var response = request.GetResponse())
                    {
                        Console.Out.WriteLine(response);
                    }
                }
                catch (Exception e)
                {
                    Console.Out.WriteLine(e);
                }
            }
                );
        }
    }
}
