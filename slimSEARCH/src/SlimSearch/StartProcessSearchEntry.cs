using System;
using System.Diagnostics;

namespace AlneNex.SlimKeys.SlimSearch
{
    /// <summary>
    /// Defines a <see cref="SearchEntry"/> that starts the program of a command line,
    /// e.g. "!notepad a.txt".
    /// </summary>
    internal class StartProcessSearchEntry : SearchEntry
    {
        /// <summary>
        /// Creates the entry with default settings.
        /// </summary>
        public StartProcessSearchEntry() :
            base(Messages.StartProcessLabel, true, "!", false)
        {
        }

        /// <summary>
        /// Creates the entry with specified settings.
        /// </summary>
        public StartProcessSearchEntry(string title, bool acceptPrefix, string prefix, bool requireSpace) :
            base(title, acceptPrefix, prefix, requireSpace)
        {
        }

        public override string Description
        {
            get
            {
                return Messages.StartProcessDescription;
            }
        }

        public override SearchEntry Clone()
        {
            return new StartProcessSearchEntry(Title, AcceptPrefix, Prefix, RequireSpaceAfterPrefix);
        }

        /// <summary>
        /// Starts the program named first on the command line (in quotes when it holds spaces)
        /// with the rest as its arguments.
        /// </summary>
        /// <param name="keywords">The command line.</param>
        public override void Launch(string keywords)
        {
            string commandLine = keywords.Trim();
            bool quoted = commandLine.StartsWith("\"");
            int end = quoted ? commandLine.IndexOf('"', 1) : commandLine.IndexOf(' ');
            if (end < 0)
                end = commandLine.Length;

            string fileName = commandLine.Substring(quoted ? 1 : 0, end - (quoted ? 1 : 0));
            string arguments = end < commandLine.Length ? commandLine.Substring(end + 1).Trim() : string.Empty;
            Process.Start(fileName, arguments);
        }
    }
}
