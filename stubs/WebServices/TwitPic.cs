// Part of the web-service stand-in (see Server.cs); not part of slimKEYS.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace WebServices
{
    /// <summary>
    /// TwitPic's api/upload: a multipart POST of media, username and password. The image is
    /// stored in the --uploads folder and the reply is TwitPic's rsp XML with mediaurl, or err
    /// when the login differs from --user/--password (any login is taken without --user).
    /// The stored images are served back under media/.
    /// </summary>
    internal static class TwitPic
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding("iso-8859-1");

        public static bool Handle(Server server, HttpListenerContext context, string path)
        {
            string folder = server.Option("uploads", "uploads");
            if (path.StartsWith("/media/") && context.Request.HttpMethod == "GET")
            {
                string file = Path.Combine(folder, Path.GetFileName(path));
                if (!File.Exists(file))
                    return false;
                byte[] image = File.ReadAllBytes(file);
                context.Response.ContentType = "image/png";
                context.Response.ContentLength64 = image.Length;
                context.Response.OutputStream.Write(image, 0, image.Length);
                context.Response.Close();
                return true;
            }
            if (path != "/api/upload" || context.Request.HttpMethod != "POST")
                return false;

            Dictionary<string, string> fields = ReadMultipart(context.Request);
            string user = server.Option("user", null);
            string value;
            if (user != null && (!fields.TryGetValue("username", out value) || value != user ||
                !fields.TryGetValue("password", out value) || value != server.Option("password", "")))
            {
                Reply(context, "<rsp stat=\"fail\"><err code=\"1001\" msg=\"Invalid twitter username or password\" /></rsp>");
                return true;
            }
            if (!fields.TryGetValue("media", out value))
            {
                Reply(context, "<rsp stat=\"fail\"><err code=\"1002\" msg=\"Image not found\" /></rsp>");
                return true;
            }

            string id = DateTime.Now.ToString("yyMMddHHmmssfff");
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, id + ".png"), Latin1.GetBytes(value));
            Reply(context, "<rsp stat=\"ok\"><mediaid>" + id + "</mediaid><mediaurl>" + server.BaseAddress + "media/" + id + ".png</mediaurl></rsp>");
            return true;
        }

        /// <summary>
        /// Parts by their name.
        /// </summary>
        private static Dictionary<string, string> ReadMultipart(HttpListenerRequest request)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            string boundary = "--" + request.ContentType.Substring(request.ContentType.IndexOf("boundary=") + 9).Trim('"');
            string body;
            using (MemoryStream stream = new MemoryStream())
            {
                request.InputStream.CopyTo(stream);
                body = Latin1.GetString(stream.ToArray());
            }
            foreach (string part in body.Split(new string[] { boundary }, StringSplitOptions.None))
            {
                // Lines end in CRLF (Windows) or LF only (Mono), as Environment.NewLine is.
                string newLine = part.StartsWith("\r\n") ? "\r\n" : "\n";
                int headerEnd = part.IndexOf(newLine + newLine);
                int nameStart = part.IndexOf("name=\"");
                if (nameStart < 0 || headerEnd < 0 || nameStart > headerEnd)
                    continue;
                nameStart += 6;
                string name = part.Substring(nameStart, part.IndexOf('"', nameStart) - nameStart);
                // The line end before the next boundary belongs to the boundary.
                string value = part.Substring(headerEnd + 2 * newLine.Length);
                if (value.EndsWith(newLine))
                    value = value.Substring(0, value.Length - newLine.Length);
                fields[name] = value;
            }
            return fields;
        }

        private static void Reply(HttpListenerContext context, string rsp)
        {
            Server.Reply(context, 200, "text/xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + rsp);
        }
    }
}
