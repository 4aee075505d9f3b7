/*
 * Provides a throwaway HTTP endpoint that the tests point the service at. It records each request
 * as one string and returns the same status and body to every caller. A background task serves
 * requests until the listener is closed. Tests read a snapshot of what was received.
 */
using System.Net;
using System.Text;

namespace RalleLor.DataSynchronization.Tests
{
    /// <summary>
    /// Test helper: an HttpListener on 127.0.0.1 that records each request as
    /// "METHOD path body" and answers with the given status and body.
    /// </summary>
    public sealed class FakeApi : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly List<string> requests = new List<string>();

        public FakeApi(int port, HttpStatusCode status, string answer = "")
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // GetContext blocks until a request arrives. The catch ends the loop when it fails
            // with HttpListenerException, which is what happens once Dispose closes the listener.
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); } catch (HttpListenerException) { return; }
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    // The list is shared with the test thread through Requests, hence the lock. A
                    // GET with an empty body leaves a trailing space, as in "GET
                    // /api/GetPassData/GetAllIssuePassData/1 ".
                    lock (requests) requests.Add(context.Request.HttpMethod + " " + context.Request.Url!.AbsolutePath + " " + body);
                    context.Response.StatusCode = (int)status;
                    context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(answer));
                    context.Response.Close();
                }
            });
        }

        /// <summary>
        /// Returns a copy, so callers can enumerate it while the server task keeps appending.
        /// </summary>
        public string[] Requests { get { lock (requests) return requests.ToArray(); } }

        public void Dispose() => listener.Close();
    }
}
