// Stand-in replacement for the Cassini web server library.
// The real library is served by no package registry, so this small one keeps only the
// shape the host calls (Server(port, virtualPath, physicalPath), Start, Stop, Port, RootUrl).
// It runs the ASP.NET application in its own app domain (System.Web.Hosting.ApplicationHost)
// and feeds it from an HttpListener on http://127.0.0.1:PORT/.
// The host type lives in this assembly, so Cassini.dll must also be in the application's bin folder.

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using Microsoft.Win32.SafeHandles;

namespace Cassini
{
    public class Server
    {
        private static readonly string[] DefaultDocuments = { "Default.aspx", "default.aspx", "index.aspx", "index.html", "default.htm" };

        private readonly int port;
        private readonly string virtualPath;
        private readonly string physicalPath;
        private readonly object hostLock = new object();
        private HttpListener listener;
        private Host host;
        private volatile bool stopping;

        public Server(int port, string virtualPath, string physicalPath)
        {
            this.port = port;
            this.virtualPath = "/" + (virtualPath ?? "").Trim('/');
            this.physicalPath = Path.GetFullPath(physicalPath);
            if (!this.physicalPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                this.physicalPath += Path.DirectorySeparatorChar;
        }

        public int Port
        {
            get { return port; }
        }

        public string RootUrl
        {
            get { return "http://127.0.0.1:" + port + virtualPath.TrimEnd('/') + "/"; }
        }

        public void Start()
        {
            stopping = false;
            GetHost();
            listener = new HttpListener();
            listener.IgnoreWriteExceptions = true;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Thread t = new Thread(ListenLoop);
            t.IsBackground = true;
            t.Name = "Cassini listener";
            t.Start();
        }

        public void Stop()
        {
            stopping = true;
            if (listener != null)
            {
                try
                {
                    listener.Close();
                }
                catch (Exception)
                {
                }
                listener = null;
            }
            lock (hostLock)
            {
                if (host != null)
                {
                    try
                    {
                        host.Shutdown();
                    }
                    catch (Exception)
                    {
                    }
                    host = null;
                }
            }
        }

        private Host GetHost()
        {
            lock (hostLock)
            {
                if (host == null)
                    host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), virtualPath, physicalPath);
                return host;
            }
        }

        private void DropHost(Host old)
        {
            lock (hostLock)
            {
                if (host == old)
                    host = null;
            }
        }

        private void ListenLoop()
        {
            HttpListener l = listener;
            while (!stopping && l != null && l.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = l.GetContext();
                }
                catch (Exception)
                {
                    break;
                }
                Thread t = new Thread(ProcessContext);
                t.IsBackground = true;
                t.Start(ctx);
            }
        }

        private void ProcessContext(object state)
        {
            HttpListenerContext ctx = (HttpListenerContext)state;
            try
            {
                RequestData req = ReadRequest(ctx.Request);
                ResponseData resp = MapDirectory(req);
                for (int attempt = 0; resp == null && attempt < 2 && !stopping; attempt++)
                {
                    // the application's domain may have been unloaded (e.g. web.config or bin changed): make a new one
                    Host h = GetHost();
                    try
                    {
                        resp = h.ProcessRequest(req);
                    }
                    catch (AppDomainUnloadedException)
                    {
                        DropHost(h);
                    }
                    catch (RemotingException)
                    {
                        DropHost(h);
                    }
                }
                if (resp == null)
                    resp = ResponseData.Plain(503, "Service Unavailable");
                WriteResponse(ctx.Response, resp);
            }
            catch (Exception ex)
            {
                try
                {
                    WriteResponse(ctx.Response, ResponseData.Plain(500, ex.Message));
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                try
                {
                    ctx.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        private RequestData ReadRequest(HttpListenerRequest r)
        {
            RequestData d = new RequestData();
            d.Verb = r.HttpMethod;
            d.RawUrl = r.RawUrl;
            string rawPath = r.RawUrl;
            int q = rawPath.IndexOf('?');
            d.QueryString = q >= 0 ? rawPath.Substring(q + 1) : "";
            if (q >= 0)
                rawPath = rawPath.Substring(0, q);
            d.Path = Uri.UnescapeDataString(rawPath);
            d.HttpVersion = "HTTP/" + r.ProtocolVersion.Major + "." + r.ProtocolVersion.Minor;
            d.HeaderNames = r.Headers.AllKeys;
            d.HeaderValues = new string[d.HeaderNames.Length];
            for (int i = 0; i < d.HeaderNames.Length; i++)
                d.HeaderValues[i] = r.Headers[d.HeaderNames[i]];
            MemoryStream body = new MemoryStream();
            if (r.HasEntityBody)
                r.InputStream.CopyTo(body);
            d.Body = body.ToArray();
            d.RemoteAddress = r.RemoteEndPoint.Address.ToString();
            d.RemotePort = r.RemoteEndPoint.Port;
            d.LocalAddress = r.LocalEndPoint.Address.ToString();
            d.LocalPort = r.LocalEndPoint.Port;
            return d;
        }

        // A request for a folder: "/dir" goes to "/dir/", "/dir/" is served by its default document.
        private ResponseData MapDirectory(RequestData req)
        {
            string p = req.Path;
            if (!(p + "/").StartsWith(virtualPath.TrimEnd('/') + "/", StringComparison.OrdinalIgnoreCase))
                return ResponseData.Plain(404, "Not Found");
            string rel = p.Substring(virtualPath.TrimEnd('/').Length).TrimStart('/');
            string dir = Path.Combine(physicalPath, rel.Replace('/', Path.DirectorySeparatorChar));
            if (rel.Contains("..") || !Directory.Exists(dir))
                return null;
            if (!p.EndsWith("/"))
            {
                ResponseData redirect = ResponseData.Plain(301, "Moved Permanently");
                redirect.AddHeader("Location", p + "/" + (req.QueryString.Length > 0 ? "?" + req.QueryString : ""));
                return redirect;
            }
            foreach (string doc in DefaultDocuments)
            {
                if (File.Exists(Path.Combine(dir, doc)))
                {
                    req.Path = p + doc;
                    break;
                }
            }
            return null;
        }

        private static void WriteResponse(HttpListenerResponse r, ResponseData d)
        {
            r.StatusCode = d.StatusCode;
            if (!string.IsNullOrEmpty(d.StatusDescription))
                r.StatusDescription = d.StatusDescription;
            for (int i = 0; i < d.HeaderNames.Count; i++)
            {
                string name = d.HeaderNames[i];
                string value = d.HeaderValues[i];
                switch (name.ToLowerInvariant())
                {
                    case "content-length":
                    case "transfer-encoding":
                    case "connection":
                    case "keep-alive":
                        break;
                    case "content-type":
                        r.ContentType = value;
                        break;
                    default:
                        r.AppendHeader(name, value);
                        break;
                }
            }
            byte[] body = d.Body.ToArray();
            r.ContentLength64 = body.Length;
            if (body.Length > 0)
                r.OutputStream.Write(body, 0, body.Length);
        }
    }

    [Serializable]
    public class RequestData
    {
        public string Verb;
        public string RawUrl;
        public string Path;
        public string QueryString;
        public string HttpVersion;
        public string[] HeaderNames;
        public string[] HeaderValues;
        public byte[] Body;
        public string RemoteAddress;
        public int RemotePort;
        public string LocalAddress;
        public int LocalPort;

        public string GetHeader(string name)
        {
            for (int i = 0; i < HeaderNames.Length; i++)
                if (string.Equals(HeaderNames[i], name, StringComparison.OrdinalIgnoreCase))
                    return HeaderValues[i];
            return null;
        }
    }

    [Serializable]
    public class ResponseData
    {
        public int StatusCode = 200;
        public string StatusDescription;
        public List<string> HeaderNames = new List<string>();
        public List<string> HeaderValues = new List<string>();
        public MemoryStream Body = new MemoryStream();

        public void AddHeader(string name, string value)
        {
            HeaderNames.Add(name);
            HeaderValues.Add(value);
        }

        public static ResponseData Plain(int status, string text)
        {
            ResponseData d = new ResponseData();
            d.StatusCode = status;
            d.AddHeader("Content-Type", "text/plain; charset=utf-8");
            byte[] b = Encoding.UTF8.GetBytes(status + " " + text);
            d.Body.Write(b, 0, b.Length);
            return d;
        }
    }

    // Lives in the application's domain: runs one request through ASP.NET and hands back the response.
    public class Host : MarshalByRefObject
    {
        private static readonly TimeSpan RequestTimeout = TimeSpan.FromMinutes(10);

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public ResponseData ProcessRequest(RequestData request)
        {
            WorkerRequest wr = new WorkerRequest(request);
            HttpRuntime.ProcessRequest(wr);
            if (!wr.Done.WaitOne(RequestTimeout))
                return ResponseData.Plain(500, "Request timed out");
            return wr.Response;
        }

        public void Shutdown()
        {
            HostingEnvironment.InitiateShutdown();
        }
    }

    public class WorkerRequest : SimpleWorkerRequest
    {
        private readonly RequestData req;
        private readonly ResponseData resp = new ResponseData();
        private readonly ManualResetEvent done = new ManualResetEvent(false);
        private bool headersSent;

        public WorkerRequest(RequestData req)
            : base(req.Path.TrimStart('/'), req.QueryString, TextWriter.Null)
        {
            this.req = req;
        }

        public ManualResetEvent Done
        {
            get { return done; }
        }

        public ResponseData Response
        {
            get { return resp; }
        }

        // --- request ---

        public override string GetHttpVerbName() { return req.Verb; }
        public override string GetHttpVersion() { return req.HttpVersion; }
        // The response goes out whole with its length (WriteResponse), so ASP.NET must not frame it in chunks:
        // Mono's HttpResponse chunks an HTTP/1.1 response flushed before its length is known unless the gateway is CGI.
        public override string GetServerVariable(string name) { return name == "GATEWAY_INTERFACE" ? "CGI/1.1" : base.GetServerVariable(name); }
        public override string GetRawUrl() { return req.RawUrl; }
        public override string GetUriPath() { return req.Path; }
        public override string GetFilePath() { return req.Path; }
        public override string GetPathInfo() { return ""; }
        public override string GetQueryString() { return req.QueryString; }
        public override byte[] GetQueryStringRawBytes() { return Encoding.UTF8.GetBytes(req.QueryString); }
        public override string GetRemoteAddress() { return req.RemoteAddress; }
        public override int GetRemotePort() { return req.RemotePort; }
        public override string GetLocalAddress() { return req.LocalAddress; }
        public override int GetLocalPort() { return req.LocalPort; }
        public override string GetServerName() { return "127.0.0.1"; }
        public override bool IsSecure() { return false; }
        /// <summary>
        /// This stub always reports a connected client, while Cassini asks its socket connection.
        /// </summary>
        public override bool IsClientConnected() { return true; }
        public override string GetFilePathTranslated() { return MapPath(req.Path); }

        public override string MapPath(string path)
        {
            string appPath = HttpRuntime.AppDomainAppPath;
            string appVirtual = HttpRuntime.AppDomainAppVirtualPath.TrimEnd('/');
            if (string.IsNullOrEmpty(path) || path == "/")
                return appPath;
            if (path.StartsWith(appVirtual + "/", StringComparison.OrdinalIgnoreCase) || path == appVirtual)
                path = path.Substring(appVirtual.Length);
            return Path.Combine(appPath, path.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
        }

        public override string GetKnownRequestHeader(int index)
        {
            return req.GetHeader(GetKnownRequestHeaderName(index));
        }

        public override string GetUnknownRequestHeader(string name)
        {
            return req.GetHeader(name);
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            List<string[]> list = new List<string[]>();
            for (int i = 0; i < req.HeaderNames.Length; i++)
                if (GetKnownRequestHeaderIndex(req.HeaderNames[i]) < 0)
                    list.Add(new string[] { req.HeaderNames[i], req.HeaderValues[i] });
            return list.ToArray();
        }

        public override byte[] GetPreloadedEntityBody() { return req.Body.Length > 0 ? req.Body : null; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

        // --- response ---

        public override void SendStatus(int statusCode, string statusDescription)
        {
            resp.StatusCode = statusCode;
            resp.StatusDescription = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            resp.AddHeader(GetKnownResponseHeaderName(index), value);
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            resp.AddHeader(name, value);
        }

        public override bool HeadersSent()
        {
            return headersSent;
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            headersSent = true;
            if (length > 0)
                resp.Body.Write(data, 0, length);
        }

        public override void SendResponseFromMemory(IntPtr data, int length)
        {
            if (length <= 0)
                return;
            byte[] b = new byte[length];
            Marshal.Copy(data, b, 0, length);
            SendResponseFromMemory(b, length);
        }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                SendFromStream(fs, offset, length);
        }

        public override void SendResponseFromFile(IntPtr handle, long offset, long length)
        {
            using (FileStream fs = new FileStream(new SafeFileHandle(handle, false), FileAccess.Read))
                SendFromStream(fs, offset, length);
        }

        private void SendFromStream(Stream s, long offset, long length)
        {
            headersSent = true;
            if (length < 0)
                length = s.Length - offset;
            s.Seek(offset, SeekOrigin.Begin);
            byte[] buf = new byte[64 * 1024];
            while (length > 0)
            {
                int n = s.Read(buf, 0, (int)Math.Min(buf.Length, length));
                if (n <= 0)
                    break;
                resp.Body.Write(buf, 0, n);
                length -= n;
            }
        }

        public override void FlushResponse(bool finalFlush)
        {
            headersSent = true;
            if (finalFlush)
                done.Set();
        }

        public override void EndOfRequest()
        {
            done.Set();
        }

        /// <summary>
        /// Empty in this stub, where ProcessContext closes the response, while Cassini closes its
        /// socket connection here.
        /// </summary>
        public override void CloseConnection()
        {
        }
    }
}
