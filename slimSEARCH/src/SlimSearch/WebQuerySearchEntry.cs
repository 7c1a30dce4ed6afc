using System;
using System.Text;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
using System.Web;
using AlneNex.SlimKeys;

namespace AlneNex.SlimKeys.SlimSearch
{

	/// <summary>
	/// This class represents a <see cref="SearchEntry"/> whose <see cref="Launch"/>
	/// method queries the user default web browser for a given URL, where
	/// keywords are inserted, when relevant, inside this URL query pattern.
	/// </summary>
	public class WebQuerySearchEntry : SearchEntry, IWindowsFormsEditable
	{
		/// <summary>
		/// Never null: the constructor and the QueryPattern setter both reject null.
		/// </summary>
		private string m_queryPattern = String.Empty;
		private bool m_replaceSpaces = false;
		/// <summary>
		/// Used only when m_replaceSpaces is true. In Launch, '\0' turns the replacement off even
		/// then.
		/// </summary>
		private char m_replacingChar = '_';

		/// <summary>
		/// Initializes a new instance of the <see cref="WebQuerySearchEntry"/> class.
		/// </summary>
		public WebQuerySearchEntry()
			: base(Messages.CustomWebSearchLabel, false, string.Empty, true)
		{ }
		/// <summary>
		/// Initializes a new instance of the <see cref="WebQuerySearchEntry"/> class.
		/// </summary>
		/// <param name="title">Title of the search entry.</param>
		/// <param name="query">Query pattern.</param>
		/// <param name="acceptPrefix">if set to <c>true</c>, keywords must be prefixed by a specific string.</param>
		/// <param name="prefix">The prefix which must precede the keywords (usually the first letter of the title).</param>
		/// <param name="requireSpace">if set to <c>true</c>, a space must be inserted right after the prefix.</param>
		public WebQuerySearchEntry(string title, string query, bool acceptPrefix, string prefix, bool requireSpace)
			: base(title, acceptPrefix, prefix, requireSpace)
		{
			if (query == null)
				throw new ArgumentNullException("query");
			this.m_queryPattern = query;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="WebQuerySearchEntry"/> class.
		/// </summary>
		/// <param name="title">Title of the search entry.</param>
		/// <param name="query">Query pattern.</param>
		/// <param name="acceptPrefix">if set to <c>true</c>, keywords must be prefixed by a specific string.</param>
		/// <param name="prefix">The prefix which must precede the keywords (usually the first letter of the title).</param>
		/// <param name="requireSpace">if set to <c>true</c>, a space must be inserted right after the prefix.</param>
		/// <param name="replaceSpaces">if set to <c>true</c>, spaces in the keywords will be replaced.</param>
		/// <param name="replacingChar">Character to insert in place of spaces.</param>
		public WebQuerySearchEntry(string title, string query, bool acceptPrefix, string prefix, bool requireSpace, bool replaceSpaces, char replacingChar)
			: this(title, query, acceptPrefix, prefix, requireSpace)
		{
			this.m_replaceSpaces = replaceSpaces;
			this.m_replacingChar = replacingChar;
		}


		/// <summary>
		/// Gets the description of the current search entry.
		/// </summary>
		/// <value></value>
		/// <see cref="SearchEntry.Description"/>
		public override string Description
		{
			get
			{
				return Messages.CustomWebSearchDescription;
			}
		}

		/// <summary>
		/// Gets or sets the query pattern. It is expected to contain a full URL.
		/// In order to insert the keywords in that pattern, add the {Keywords}
		/// pattern wherever you want the keywords to be inserted.
		/// </summary>
		/// <value>The query pattern.</value>
		public string QueryPattern

		{
			get
			{
				return this.m_queryPattern;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("QueryPattern");
				this.m_queryPattern = value;
			}
		}


		/// <summary>
		/// Gets or sets a value indicating whether spaces in keywords will be replaced by another character.
		/// </summary>
		/// <value><c>true</c> if spaces have to be replaced; otherwise, <c>false</c>.</value>
		public bool ReplaceSpaces
		{
			get
			{
				return this.m_replaceSpaces;
			}
			set
			{
				this.m_replaceSpaces = value;
			}
		}

		/// <summary>
		/// Gets the character to insert in place of spaces.
		/// </summary>
		/// <value>The replacing character.</value>
		public char ReplacingChar
		{
			get
			{
				return this.m_replacingChar;
			}
			set
			{
				this.m_replacingChar = value;
			}
		}



		/// <summary>
		/// Creates a copy of this instance of <see cref="SearchEntry"/>.
		/// </summary>
		/// <returns>The clone of this instance of <see cref="WebQuerySearchEntry"/>.</returns>
		/// <see cref="SearchEntry.Clone"/> 
		public override SearchEntry Clone()
		{
			return new WebQuerySearchEntry(this.Title, this.QueryPattern, this.AcceptPrefix, this.Prefix, this.RequireSpaceAfterPrefix, this.ReplaceSpaces, this.ReplacingChar);
		}


		/// <summary>
		/// Launches the search, using the defined keywords and query pattern.
		/// </summary>
		/// <param name="keywords">The keywords which define this search.</param>
		/// <see cref="SearchEntry.Launch"/>
		public override void Launch(string keywords)
		{
			if (keywords == null)
				throw new ArgumentNullException("keywords");

			//  Replace white spaces with defined character
			if (this.ReplaceSpaces && (this.ReplacingChar != '\0'))
				keywords = keywords.Replace(' ', this.ReplacingChar);
			// Spaces are replaced before encoding, so the replacing character itself is
			// URL-encoded if needed. With replacement off, UrlEncode turns each space into '+':
			// "new york" becomes "new_york" with '_', or "new+york" without.
			keywords = HttpUtility.UrlEncode(keywords);

			//  Query search pattern, to insert keywords where necessary
			StringBuilder query = new StringBuilder();
			int keywordsLength = "{keywords}".Length;
			int upperIndex = 0;
			do
			{
				int lowerIndex = this.QueryPattern.IndexOf("{keywords}", upperIndex, StringComparison.InvariantCultureIgnoreCase);
				if (lowerIndex == -1)
				{
					query.Append(this.QueryPattern, upperIndex, this.QueryPattern.Length - upperIndex); 
					// -1 ends the loop once the text after the last placeholder has been copied.
					upperIndex = -1;
				}
				else
				{
					query.Append(this.QueryPattern, upperIndex, lowerIndex - upperIndex);
					query.Append(keywords);
					// Resumes just past the placeholder, which is 10 characters long.
					upperIndex = lowerIndex + keywordsLength;
				}

			} while (upperIndex != -1);

			//  Finally launch the process
			Process.Start(query.ToString());
		}


		/// <summary>
		/// Loads the search's specific configuration.
		/// </summary>
		/// <param name="parentNode">XML node where the configuration can be found.</param>
		/// <returns>true if loading was successful; otherwise false;</returns>
		/// <see cref="SearchEntry.LoadConfiguration"/>
		public override bool LoadConfiguration(XmlNode parentNode)
		{
			if(base.LoadConfiguration(parentNode))
			{
				//  Get the search-specific entry configuration
				XmlNode node = parentNode.SelectSingleNode("QueryPattern");
				if (node != null)
					this.QueryPattern = node.InnerText;

				// Entries saved without a ReplaceSpaces element get space replacement for wiki
				// addresses. A ReplacingChar element, read next, still overrides the '_' set
				// there.
				node = parentNode.SelectSingleNode("ReplaceSpaces");
				if (node != null)
				{
					try
					{
						// An unparsable value leaves the current setting unchanged.
						this.ReplaceSpaces = XmlConvert.ToBoolean(node.InnerText);
					}
					catch{}
				}
				else if (this.QueryPattern.Contains("wikipedia.org")
						|| this.QueryPattern.Contains("wiktionary.org"))
				{
					this.ReplaceSpaces = true;
					this.ReplacingChar = '_';
				}

				node = parentNode.SelectSingleNode("ReplacingChar");
				if (node != null)
				{
					try
					{
						// XmlConvert.ToChar throws unless the text is exactly one character; in
						// that case the current character is kept.
						this.ReplacingChar = XmlConvert.ToChar(node.InnerText);
					}
					catch{}
				}
			}
			else
				return false;
			return true;
		}

		/// <summary>
		/// Saves the search's specific configuration.
		/// </summary>
		/// <param name="writer">XML writer where to save the configuration.</param>
		/// <see cref="SearchEntry.SaveConfiguration"/>
		public override void SaveConfiguration(XmlWriter writer)
		{
			base.SaveConfiguration(writer);
			// All three elements are always written, so reloading a saved entry never falls back
			// to the wiki default.
			writer.WriteElementString("QueryPattern", this.QueryPattern);
			writer.WriteElementString("ReplaceSpaces", XmlConvert.ToString(this.ReplaceSpaces));
			writer.WriteElementString("ReplacingChar", XmlConvert.ToString(this.ReplacingChar));
		}

		#region IWindowsFormsEditable Members
		Control IWindowsFormsEditable.CreateEditor(bool mustUpdateLive)
		{
			return new WebQuerySearchEntryEditor(this);
		}

		void IWindowsFormsEditable.ApplyEditor(Control editor)
		{
			
		}

		void IWindowsFormsEditable.CancelEditor(Control editor)
		{
		}

		#endregion
	}

}
