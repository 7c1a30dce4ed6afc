using System.Net;

namespace WebServices
{
    internal static class TwitPic
    {
        public static bool Handle(Server server, HttpListenerContext context, string path)
        {
            return false;
        }
    }
}
