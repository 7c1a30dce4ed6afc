using System;
using System.Diagnostics;
using System.Text;
using System.Web;

namespace AlneNex.SlimKeys.SlimSearch
{
	/// <summary>
	/// Represents a search entry.
	/// </summary>
	class SearchEntry
	{
		private string m_title = string.Empty;
		private string m_queryPattern = string.Empty;

		/// <summary>
		/// Initializes the <see cref="SearchEntry"/> class.
		/// </summary>
		public SearchEntry()
		{
		}

		/// <summary>
		/// Initializes the <see cref="SearchEntry"/> class.
		/// </summary>
		/// <param name="title">The title of the search entry.</param>
		/// <param name="query">The query URL.</param>
		public SearchEntry(string title, string query)
		{
			if(title == null) throw new ArgumentNullException("title");
			if(title.Length == 0) throw new ArgumentException("The title cannot be empty.", "title");
			if(query == null) throw new ArgumentNullException("query");
			if(query.Length == 0) throw new ArgumentException("The query pattern cannot be empty.", "query");
			
			m_title = title;
			m_queryPattern = query;
		}

		/// <summary>
		/// Gets or sets the query pattern.
		/// </summary>
		/// <value>The query pattern.</value>
		public string QueryPattern
		{
			get
			{
				return m_queryPattern;
			}
			set
			{
				// Unlike the constructor, the setter accepts an empty string; Valid then reports
				// false.
				if(value == null) throw new ArgumentNullException("QueryPattern");
				m_queryPattern = value;
			}
		}

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>The title.</value>
		public string Title
		{
			get
			{
				return m_title;
			}
			set
			{
				if(value == null) throw new ArgumentNullException("Title");
				m_title = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="SearchEntry"/> is valid.
		/// </summary>
		/// <value><c>true</c> if valid; otherwise, <c>false</c>.</value>
		public bool Valid
		{
			get
			{
				// The placeholder check ignores case, matching Launch. An entry built with the
				// parameterless constructor is never valid until both values are set.
				return Title.Length > 0 && QueryPattern.IndexOf("{keywords}", StringComparison.InvariantCultureIgnoreCase) != -1;
			}
		}

		/// <summary>
		/// Launches a new search operation with the given <paramref name="keywords"/>.
		/// </summary>
		/// <param name="keywords">The keywords that should be used.</param>
		public void Launch(string keywords)
		{
			if(keywords == null) throw new ArgumentNullException("keywords");
			// Keywords are encoded before the loop so each placeholder gets the same encoded text,
			// e.g. "a b" becomes "a%20b".
			keywords = Uri.EscapeDataString(keywords);

			StringBuilder builder = new StringBuilder();
			int start = 0;
			do
			{
				// Matching ignores case, so "{KEYWORDS}" is replaced too; every occurrence is
				// replaced, not just the first.
				int next = QueryPattern.IndexOf("{keywords}", start, StringComparison.InvariantCultureIgnoreCase);
				if(next == -1)
				{
					builder.Append(QueryPattern, start, QueryPattern.Length - start);
					// -1 is the stop signal for the loop; with no placeholder at all the pattern
					// is opened unchanged.
					start = -1;
				}
				else
				{
					builder.Append(QueryPattern, start, next - start);
					builder.Append(keywords);
					// Resume after the placeholder: with "q={keywords}&x" and a match at 2, start
					// becomes 12.
					start = next + "{keywords}".Length;
				}
			}
			while(start != -1);
			Process.Start(builder.ToString());
		}
	}
}
