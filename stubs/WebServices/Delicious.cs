using System.Net;

namespace WebServices
{
    internal static class Delicious
    {
        public static bool Handle(Server server, HttpListenerContext context, string path)
        {
            return false;
        }
    }
}
