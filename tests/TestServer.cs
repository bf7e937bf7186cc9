/*
 * Serves HTTP on a free loopback port for tests that need replies of their own. The constructor
 * picks the port, starts an HttpListener and starts a background thread. That thread records each
 * request path and replies with whatever the answer function returns. Dispose stops the listener,
 * which makes the blocked GetContext throw so the thread returns.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DorsaLia.Tests
{
    /// <summary>
    /// A server of the test's own on 127.0.0.1, for answers the server stand-in does not give:
    /// answer returns the body of a 200 reply, or null for a 500.
    /// </summary>
    public class TestServer : IDisposable
    {
        private readonly HttpListener m_listener = new HttpListener();
        private readonly List<string> m_paths = new List<string>();
        public readonly string Url;

        public TestServer(Func<HttpListenerRequest, string> answer)
        {
            // Binding port 0 makes the system pick a free port, which is read back and released so
            // the HttpListener can claim it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            m_listener.Prefixes.Add(Url);
            m_listener.Start();
            new Thread(() =>
            {
                while (m_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = m_listener.GetContext(); } catch (Exception) { return; }
                    // The path is recorded under the lock before answer runs, so WaitFor sees a
                    // request even while answer is still sleeping.
                    lock (m_paths) { m_paths.Add(context.Request.Url.AbsolutePath); }
                    string body = answer(context.Request);
                    // A null body becomes a 500 with an empty body. HEAD requests get the status
                    // and no body bytes.
                    context.Response.StatusCode = (body == null) ? 500 : 200;
                    byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
                    if (context.Request.HttpMethod != "HEAD")
                    {
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    }
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Waits up to 20 seconds for a request to path.
        /// </summary>
        public void WaitFor(string path)
        {
            for (int i = 0; i < 200; i++)
            {
                lock (m_paths)
                {
                    // Matched by suffix, so "isv.xml" matches a request for "/dashboard/isv.xml".
                    if (m_paths.Exists(p => p.EndsWith(path)))
                    {
                        return;
                    }
                }
                Thread.Sleep(100);
            }
            throw new Xunit.Sdk.XunitException("no request to " + path);
        }

        public void Dispose()
        {
            m_listener.Stop();
        }
    }
}
