using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace BelmeVik.Tests
{
    /// <summary>
    /// A small HTTP server on 127.0.0.1 standing in for the REST server: it records every request
    /// and answers with what the test's handler returns (a string or bytes).
    /// </summary>
    public sealed class LocalServer : IDisposable
    {
        public class Request
        {
            public string Method, Path, Body, Authorization, ContentType, Cookie;
        }

        public readonly List<Request> Requests = new List<Request>();
        public readonly string Url;
        private readonly HttpListener listener = new HttpListener();

        public LocalServer(Func<Request, string> answer) : this((r, rs) => answer(r)) { }

        public LocalServer(Func<Request, HttpListenerResponse, object> answer)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); } catch { return; }
                    var r = new Request
                    {
                        Method = ctx.Request.HttpMethod,
                        Path = ctx.Request.RawUrl,
                        Body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd(),
                        Authorization = ctx.Request.Headers["Authorization"],
                        ContentType = ctx.Request.ContentType,
                        Cookie = ctx.Request.Headers["Cookie"],
                    };
                    lock (Requests) Requests.Add(r);
                    object body = answer(r, ctx.Response);
                    byte[] bytes = body as byte[] ?? Encoding.UTF8.GetBytes((string)body ?? "");
                    ctx.Response.ContentLength64 = bytes.Length;
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>The one request the test expects.</summary>
        public Request Single
        {
            get { lock (Requests) { return Requests.Count == 1 ? Requests[0] : throw new InvalidOperationException(Requests.Count + " requests"); } }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
