// Stand-in for the web services that the plug-ins call and that cannot be reached here
// (del.icio.us API v1, TwitPic upload, the vendor's predefined-searches list); not part of slimKEYS.
// It answers on http://127.0.0.1:<port>/ and does the work of each service on local files.
//   mono bin/stubs/WebServices.exe --port 8089 [--bookmarks file --user name --password secret]
//                                   [--uploads folder] [--searches file]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace WebServices
{
    public class Server
    {
        private readonly HttpListener m_listener = new HttpListener();
        private readonly Dictionary<string, string> m_options;

        public Server(Dictionary<string, string> options)
        {
            m_options = options;
            m_listener.Prefixes.Add("http://127.0.0.1:" + Option("port", "8089") + "/");
        }

        public string Option(string name, string fallback)
        {
            string value;
            return m_options.TryGetValue(name, out value) ? value : fallback;
        }

        public string BaseAddress
        {
            get { return "http://127.0.0.1:" + Option("port", "8089") + "/"; }
        }

        public static void Main(string[] args)
        {
            Dictionary<string, string> options = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
                options[args[i].TrimStart('-')] = args[i + 1];
            Server server = new Server(options);
            server.Start();
            Console.WriteLine("Listening on " + server.BaseAddress);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            m_listener.Start();
            Thread thread = new Thread(Listen);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            m_listener.Close();
        }

        private void Listen()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    string path = context.Request.Url.AbsolutePath;
                    if (!(Delicious.Handle(this, context, path) || TwitPic.Handle(this, context, path) || Searches.Handle(this, context, path)))
                        Reply(context, 404, "text/plain", "Not found");
                }
                catch (Exception ex)
                {
                    Reply(context, 500, "text/plain", ex.Message);
                }
            }
        }

        public static void Reply(HttpListenerContext context, int status, string contentType, string body)
        {
            byte[] data = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType + "; charset=utf-8";
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }
    }
}
