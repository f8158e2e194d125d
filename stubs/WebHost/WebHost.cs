// Stand-in for IIS: an HttpListener host over System.Web.Hosting.ApplicationHost that serves the site's folder
// on a loopback port. Usage: mono src/bin/WebHost.exe <port> [site folder, default: the current folder]
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

public class WebHost : MarshalByRefObject
{
    public static void Main(string[] args)
    {
        int port = int.Parse(args[0]);
        string root = Path.GetFullPath(args.Length > 1 ? args[1] : ".");
        Console.WriteLine("Serving " + root + " at http://127.0.0.1:" + port + "/");
        while (true)
        {
            // The runtime unloads the application when its files change: start it again.
            WebHost host = (WebHost)ApplicationHost.CreateApplicationHost(typeof(WebHost), "/", root);
            ManualResetEvent unloaded = new ManualResetEvent(false);
            host.Listen(port, unloaded);
            unloaded.WaitOne();
        }
    }

    public override object InitializeLifetimeService()
    {
        return null;
    }

    public void Listen(int port, ManualResetEvent unloaded)
    {
        HttpListener listener = new HttpListener();
        // This stub listens on loopback only, whereas IIS serves whatever bindings are set for the
        // site.
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        AppDomain.CurrentDomain.DomainUnload += delegate
        {
            listener.Close();
            unloaded.Set();
        };
        new Thread(delegate ()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(delegate { HttpRuntime.ProcessRequest(new ListenerWorkerRequest(context)); });
                }
            }
            catch (HttpListenerException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }) { IsBackground = true }.Start();
    }
}

class ListenerWorkerRequest : SimpleWorkerRequest
{
    HttpListenerContext context;
    byte[] body;

    public ListenerWorkerRequest(HttpListenerContext context)
        : base(context.Request.Url.AbsolutePath.TrimStart('/'), context.Request.Url.Query.TrimStart('?'), null)
    {
        this.context = context;
        MemoryStream buffer = new MemoryStream();
        context.Request.InputStream.CopyTo(buffer);
        body = buffer.ToArray();
    }

    public override string GetHttpVerbName() { return context.Request.HttpMethod; }
    public override string GetRawUrl() { return context.Request.RawUrl; }
    public override string GetUriPath() { return context.Request.Url.AbsolutePath; }
    public override string GetFilePath() { return context.Request.Url.AbsolutePath; }
    /// <summary>
    /// Path info is always empty in this stub, so for /page.aspx/extra the whole path stays the
    /// file path; IIS would pass the trailing part to the page as PathInfo.
    /// </summary>
    public override string GetPathInfo() { return ""; }
    public override string GetFilePathTranslated() { return MapPath(GetFilePath()); }
    public override string GetQueryString() { return context.Request.Url.Query.TrimStart('?'); }
    public override string GetRemoteAddress() { return context.Request.RemoteEndPoint.Address.ToString(); }
    public override int GetLocalPort() { return context.Request.LocalEndPoint.Port; }
    public override string GetServerName() { return context.Request.Url.Host; }
    public override byte[] GetPreloadedEntityBody() { return body; }
    public override bool IsEntireEntityBodyIsPreloaded() { return true; }
    public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

    public override string GetKnownRequestHeader(int index)
    {
        return context.Request.Headers[GetKnownRequestHeaderName(index)];
    }

    public override string GetUnknownRequestHeader(string name)
    {
        return context.Request.Headers[name];
    }

    public override string[][] GetUnknownRequestHeaders()
    {
        string[][] headers = new string[context.Request.Headers.Count][];
        for (int i = 0; i < headers.Length; i++)
            headers[i] = new string[] { context.Request.Headers.GetKey(i), context.Request.Headers.Get(i) };
        return headers;
    }

    public override void SendStatus(int statusCode, string statusDescription)
    {
        context.Response.StatusCode = statusCode;
        context.Response.StatusDescription = statusDescription;
    }

    public override void SendKnownResponseHeader(int index, string value)
    {
        SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
    }

    public override void SendUnknownResponseHeader(string name, string value)
    {
        if (name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
            return;
        if (name.Equals("Set-Cookie", StringComparison.OrdinalIgnoreCase))
            context.Response.Headers.Add(name, value);
        else
            context.Response.AddHeader(name, value);
    }

    public override void SendResponseFromMemory(byte[] data, int length)
    {
        context.Response.OutputStream.Write(data, 0, length);
    }

    public override void SendResponseFromFile(string filename, long offset, long length)
    {
        using (FileStream file = File.OpenRead(filename))
        {
            file.Seek(offset, SeekOrigin.Begin);
            byte[] data = new byte[length < 0 ? file.Length - offset : length];
            file.Read(data, 0, data.Length);
            SendResponseFromMemory(data, data.Length);
        }
    }

    public override void SendResponseFromFile(IntPtr handle, long offset, long length)
    {
        // This stub throws when asked to send a file by handle; IIS can serve a response that way.
        throw new NotSupportedException();
    }

    public override void FlushResponse(bool finalFlush)
    {
        context.Response.OutputStream.Flush();
    }

    public override void EndOfRequest()
    {
        context.Response.Close();
    }
}
