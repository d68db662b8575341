/*
 * Serves fixed text files over HTTP at a local address for tests that need the game's web server.
 * The constructor stores each body as UTF-8 bytes by path and starts the listener. A background
 * thread then answers requests until Dispose stops the listener.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;

/// <summary>The game's web server on this machine (127.0.0.1:18080, as data.json names it), serving given files.</summary>
public sealed class Server : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

    public Server(params (string path, string body)[] served)
    {
        // A repeated path keeps the last body given.
        foreach (var file in served) files[file.path] = Encoding.UTF8.GetBytes(file.body);
        listener.Prefixes.Add("http://127.0.0.1:18080/");
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            // Stopping the listener makes GetContext throw, and that ends the thread.
            try { context = listener.GetContext(); } catch (Exception) { return; }
            byte[] body;
            // Only the URL path is matched, so any query string is ignored. An unknown path gets a
            // 404 with an empty body because body stays null.
            context.Response.StatusCode = files.TryGetValue(context.Request.Url.AbsolutePath, out body) ? 200 : 404;
            if (body != null) context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }

    public void Dispose() { listener.Stop(); listener.Close(); }
}
