// Part of the web-service stand-in (see Server.cs); not part of slimKEYS.
using System.IO;
using System.Net;

namespace WebServices
{
    /// <summary>
    /// The vendor's list of predefined searches (slimSEARCH's "update list online"): the XML file
    /// given with --searches, served at the path the plug-in asks for.
    /// </summary>
    internal static class Searches
    {
        public const string ListPath = "/slimkeys/update/slimSEARCH.PredefinedSearches.xml";

        public static bool Handle(Server server, HttpListenerContext context, string path)
        {
            string file = server.Option("searches", null);
            if (file == null || path != ListPath)
                return false;

            Server.Reply(context, 200, "text/xml", File.ReadAllText(file));
            return true;
        }
    }
}
