/*
 * Holds a navigation target URI and its query name/value pairs, set by an internal constructor and
 * exposed through read-only properties.
 */
using System;
using System.Collections.Generic;

namespace AlneNex.SlimKeys
{
	public class NavigatingEventArgs : EventArgs
	{
		private Uri m_uri;
		private IDictionary<string, string> m_queries;

		internal NavigatingEventArgs(Uri uri, IDictionary<string, string> queries)
		{
			m_uri = uri;
			m_queries = queries;
		}

		/// <summary>
		/// Returns the same dictionary reference given to the constructor, or null if null was
		/// passed.
		/// </summary>
		public IDictionary<string, string> Queries
		{
			get
 			{
			    return m_queries;
			}
		}

		public Uri Uri
		{
			get
 			{
			    return m_uri;
			}
		}
	}
}
