// Replacement of the app's web service: the HTTP server on 127.0.0.1 and its method dispatch.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace WebService
{
    /// <summary>
    /// The web service on 127.0.0.1: GET ...?method=NAME&amp;key=value answered with JSON
    /// {"result","str","list"}, or with raw bytes when a method returns byte[] (null = 404).
    /// </summary>
    public class AppServer
    {
        public Dictionary<string, Func<NameValueCollection, object>> Methods = new Dictionary<string, Func<NameValueCollection, object>>();
        public AccountService Accounts;

        private string m_DataDir;
        private int m_Port;
        private HttpListener m_Listener;
        private Thread m_Thread;

        public AppServer(string dataDir, int port)
        {
            m_DataDir = Path.GetFullPath(dataDir);
            m_Port = port;
            Directory.CreateDirectory(m_DataDir);
            Accounts = new AccountService(Path.Combine(m_DataDir, "accounts.json"));
            Accounts.Register(this);
            ActivationService.Register(this);
            Methods["getFile"] = GetFile;
            ProductService.Register(this);
        }

        public string DataDir
        {
            get { return m_DataDir; }
        }

        public string FilesDir
        {
            get { return Path.Combine(m_DataDir, "files"); }
        }

        public string BaseUrl
        {
            get { return "http://127.0.0.1:" + m_Port + "/app_http_service.jspx?"; }
        }

        public static object Answer(int result, string str, object list = null)
        {
            return new { result = result, str = str ?? "", list = list ?? new object[0] };
        }

        public void Start()
        {
            if (m_Port == 0)
            {
                // HttpListener cannot pick a port itself: take a free one from the system
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                m_Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            m_Listener = new HttpListener();
            m_Listener.Prefixes.Add("http://127.0.0.1:" + m_Port + "/");
            m_Listener.Start();
            m_Thread = new Thread(Serve);
            m_Thread.IsBackground = true;
            m_Thread.Start();
        }

        public void Stop()
        {
            if (m_Listener == null)
                return;
            m_Listener.Close();
            m_Listener = null;
            m_Thread.Join(2000);
        }

        void Serve()
        {
            HttpListener listener = m_Listener;
            while (listener.IsListening)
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
                Handle(context);
            }
        }

        void Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                NameValueCollection query = context.Request.QueryString;
                string method = query["method"] ?? "";
                Func<NameValueCollection, object> handler;
                object answer = null;
                if (Methods.TryGetValue(method, out handler))
                {
                    lock (this)
                    {
                        answer = handler(query);
                    }
                }
                else
                {
                    Console.WriteLine("Unknown method: " + method);
                }

                byte[] body;
                if (answer == null)
                {
                    response.StatusCode = 404;
                    body = new byte[0];
                }
                else if (answer is byte[])
                {
                    response.ContentType = "application/octet-stream";
                    body = (byte[])answer;
                }
                else
                {
                    response.ContentType = "application/json; charset=utf-8";
                    body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
                }
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception e)
            {
                Console.WriteLine("Request failed: " + e.Message);
                try
                {
                    response.StatusCode = 500;
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                try
                {
                    response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        // getFile(name): the raw bytes of files/NAME
        object GetFile(NameValueCollection query)
        {
            string path = Path.Combine(FilesDir, query["name"] ?? "");
            if (!File.Exists(path))
                return null;
            return File.ReadAllBytes(path);
        }
    }
}
