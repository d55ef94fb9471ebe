using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace LANRAVAN.Tests
{
    /// <summary>Serves a folder's files over HTTP on 127.0.0.1 (404 for the rest) until disposed; keeps the paths asked for.</summary>
    internal sealed class FolderServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public readonly string Url;

        public readonly List<string> Served = new List<string>();

        public FolderServer(string folder)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    Served.Add(context.Request.Url.AbsolutePath);
                    string path = Path.Combine(folder, context.Request.Url.AbsolutePath.TrimStart('/'));
                    if (File.Exists(path))
                    {
                        byte[] content = File.ReadAllBytes(path);
                        context.Response.ContentLength64 = content.Length;
                        context.Response.OutputStream.Write(content, 0, content.Length);
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
