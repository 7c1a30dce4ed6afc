using System;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace AlneNex.SlimKeys.SlimSearch
{
    /// <summary>
    /// Defines a <see cref="SearchEntry"/> that schedules web addresses
    /// to be launched in the default web browser.  Addresses are entered
    /// using a prefix provider or can be detected automatically based
    /// on a regular expression.
    /// </summary>
    internal class WebAddressSearchEntry : SearchEntry
    {
        /// <summary>
        /// Used to detect if an expression looks like a web address w/o relying on
        /// prefixes.  Currently accepts addresses with an optional sub-domain.
        /// </summary>
        private Regex m_regularExpression = new Regex(@"^([a-z0-9][a-z0-9-]*\.){0,3}[a-z0-9][a-z0-9-]*\.(com|net|edu|org|info|mobi|biz|us|ca|name|co.uk|eu|tv)(/\S+)*/?$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Creates the entry with default settings.
        /// </summary>
        public WebAddressSearchEntry() :
            base(Messages.WebAddressLabel, true, ":", false)
        {
        }

        /// <summary>
        /// Creates the entry with specified settings.
        /// </summary>
        private WebAddressSearchEntry(string title, bool acceptPrefix, string prefix, bool requireSpace) :
            base(title, acceptPrefix, prefix, requireSpace)
        {
        }

        /// <summary>
        /// Provides an optional (though highly recommended) description that
        /// conveys to the user the exact purpose of the search entry.
        /// </summary>
        public override string Description
        {
            get
            {
                return Messages.WebAddressDescription;
            }
        }

        /// <summary>
        /// Creates a copy of the search entry.
        /// </summary>
        /// <returns>A new copy of the search entry.</returns>
        public override SearchEntry Clone()
        {
            return new WebAddressSearchEntry(Title, AcceptPrefix, Prefix, RequireSpaceAfterPrefix);
        }

        /// <summary>
        /// Launches the search entry using the specified keywords.
        /// </summary>
        /// <param name="keywords">The user-specified items.</param>
        public override void Launch(string keywords)
        {
            try
            {
                // UriBuilder adds :80 even for http - but Internet Explorer does not like
                // an explicit default port - so we need to correct this ourselves
                UriBuilder uriBuilder = new UriBuilder(keywords);
                // Keeps a scheme in place if the builder produced none, so the port checks below
                // always compare against a value.
                if (String.IsNullOrEmpty(uriBuilder.Scheme))
                    uriBuilder.Scheme = Uri.UriSchemeHttp;

                if (uriBuilder.Scheme.Equals(Uri.UriSchemeHttp, StringComparison.InvariantCultureIgnoreCase) &&
                    uriBuilder.Port == 80)
                {
                    uriBuilder.Port = -1;
                }
                else if (uriBuilder.Scheme.Equals(Uri.UriSchemeHttps, StringComparison.InvariantCultureIgnoreCase) &&
                    uriBuilder.Port == 443)
                {
                    uriBuilder.Port = -1;
                }

                // The address is handed to the shell, which opens it with the registered default
                // browser.
                Process.Start(uriBuilder.ToString());
            }
            catch (Exception error)
            {
                // Failures from a malformed address or from the shell are only traced, so a bad
                // entry never reaches the user as an error.
                Trace.WriteLine("Hidden exception\n");
                Trace.WriteLine(error.ToString());
            }
        }

        /// <summary>
        /// Processes the specified expression using prefix rules.  If the prefixed
        /// expression is handled by this search entry, the return value indicates
        /// whether the entry wants to be displayed in the search list.
        /// </summary>
        /// <param name="keywords">The prefix to search for.</param>
        /// <returns>True if the entry should be displayed; else, false.</returns>
        public override bool ProcessPrefix(ref string keywords)
        {
            // Was it manually added?
            if (base.ProcessPrefix(ref keywords))
                return true;

            // Otherwise, check if it looks similar to a web address
            if (m_regularExpression.IsMatch(keywords))
                return true;

            // If it starts with http or https, then also show it
            if (keywords.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase) ||
                keywords.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase))
            {
                // A typed scheme shows the entry even when the host's suffix is not in the
                // pattern's list.
                return true;
            }

            // Keywords matching neither the prefix, the pattern nor a scheme hide this entry from
            // the list.
            return false;
        }
    }
}
