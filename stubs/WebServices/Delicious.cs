// Part of the web-service stand-in (see Server.cs); not part of slimKEYS.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace WebServices
{
    /// <summary>
    /// del.icio.us API v1 under v1/: posts/update answers &lt;update time="..."/&gt; with the time of
    /// the newest post, posts/all the --bookmarks file, which holds the posts XML of the service
    /// (&lt;posts&gt;&lt;post href description hash tag time /&gt;...&lt;/posts&gt;) and is read anew for
    /// each request. Both answer 401 with a Basic challenge until the Basic credentials of
    /// --user/--password come (any credentials without --user).
    /// </summary>
    internal static class Delicious
    {
        public static bool Handle(Server server, HttpListenerContext context, string path)
        {
            if ((path != "/v1/posts/update" && path != "/v1/posts/all") || context.Request.HttpMethod != "GET")
                return false;

            bool authorized = Authorized(server, context.Request.Headers["Authorization"]);
            Console.WriteLine("{0:HH:mm:ss} del.icio.us {1}{2}", DateTime.Now, path, authorized ? "" : " 401");
            if (!authorized)
            {
                context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"del.icio.us API\"");
                Server.Reply(context, 401, "text/plain", "Unauthorized");
                return true;
            }

            XmlDocument posts = new XmlDocument();
            posts.Load(server.Option("bookmarks", "bookmarks.xml"));
            if (path == "/v1/posts/all")
            {
                Server.Reply(context, 200, "text/xml", posts.OuterXml);
                return true;
            }
            DateTime newest = DateTime.MinValue;
            foreach (XmlAttribute time in posts.SelectNodes("//posts/post/@time"))
            {
                DateTime value = XmlConvert.ToDateTime(time.Value, XmlDateTimeSerializationMode.Utc);
                if (value > newest)
                    newest = value;
            }
            Server.Reply(context, 200, "text/xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><update time=\"" +
                newest.ToString("yyyy-MM-ddTHH:mm:ssZ") + "\" />");
            return true;
        }

        private static bool Authorized(Server server, string authorization)
        {
            if (authorization == null || !authorization.StartsWith("Basic "))
                return false;
            string user = server.Option("user", null);
            return user == null || Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6))) ==
                user + ":" + server.Option("password", "");
        }
    }
}
