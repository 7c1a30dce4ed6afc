/*
 * Abstract base for searchable entries that carry a title and an optional keyword prefix.
 * Subclasses supply Description, Clone and Launch. ProcessPrefix checks typed keywords against the
 * prefix settings and strips the prefix when it matches. LoadConfiguration and SaveConfiguration
 * read and write the four base settings as XML child elements with the same names.
 */
using System;
using System.Xml;

namespace AlneNex.SlimKeys.SlimSearch
{
  public abstract class SearchEntry
  {
    string m_title = String.Empty;
    bool m_acceptPrefix;
    string m_prefix = String.Empty;
    /// <summary>
    /// Defaults to true, so an entry built with the parameterless constructor requires a space
    /// after its prefix.
    /// </summary>
    bool m_requireSpaceAfterPrefix = true;

    #region Construction

    protected SearchEntry()
    {
    }

    protected SearchEntry(string title, bool acceptPrefix, string prefix,
      bool requireSpaceAfterPrefix)
    {
      if (title == null)
        throw new ArgumentNullException("title");

      if (prefix == null)
        throw new ArgumentNullException("prefix");

      m_title = title;
      m_acceptPrefix = acceptPrefix;
      m_prefix = prefix;
      m_requireSpaceAfterPrefix = requireSpaceAfterPrefix;
    }

    #endregion

    #region Public Properties

    public bool AcceptPrefix
    {
      get { return m_acceptPrefix; }
      set { m_acceptPrefix = value; }
    }

    public abstract string Description
    {
      get;
    }

    public string Prefix
    {
      get { return m_prefix; }
      set
      {
        if (value == null)
          throw new ArgumentNullException("Prefix");

        m_prefix = value;
      }
    }

    public bool RequireSpaceAfterPrefix
    {
      get { return m_requireSpaceAfterPrefix; }
      set { m_requireSpaceAfterPrefix = value; }
    }

    public string Title
    {
      get { return m_title; }
      set
      {
        if (value == null)
          throw new ArgumentNullException("Title");

        m_title = value;
      }
    }

    #endregion

    public abstract SearchEntry Clone();

    /// <summary>
    /// Each child element is optional, and a missing one keeps the current value. Booleans first
    /// try Boolean.TryParse, which accepts "True" or "false". They then fall back to XmlConvert
    /// forms such as "1" or "0". Text that neither accepts is ignored, and the method returns true
    /// in every case.
    /// </summary>
    public virtual bool LoadConfiguration(XmlNode parentNode)
    {
      XmlNode node = parentNode.SelectSingleNode("Title");
      if (node != null)
        Title = node.InnerText;

      node = parentNode.SelectSingleNode("AcceptPrefix");
      if (node != null)
      {
        bool acceptPrefix = false;
        if (Boolean.TryParse(node.InnerText, out acceptPrefix))
          AcceptPrefix = acceptPrefix;
        else
          try
          {
            AcceptPrefix = XmlConvert.ToBoolean(node.InnerText);
          }
          catch
          {
          }
      }

      node = parentNode.SelectSingleNode("Prefix");
      if (node != null)
        Prefix = node.InnerText;

      node = parentNode.SelectSingleNode("RequireSpaceAfterPrefix");
      if (node != null)
      {
        bool requireSpace = false;
        if (Boolean.TryParse(node.InnerText, out requireSpace))
          RequireSpaceAfterPrefix = requireSpace;
        else
          try
          {
            RequireSpaceAfterPrefix = XmlConvert.ToBoolean(node.InnerText);
          }
          catch
          {
          }
      }

      return true;
    }

    public abstract void Launch(string keywords);

    public virtual bool ProcessPrefix(ref string keywords)
    {
      // Returns false, leaving keywords unchanged, when prefixes are disabled, the prefix is
      // empty, or the keywords don't begin with it.
      if (!AcceptPrefix || Prefix.Length <= 0 || !keywords.StartsWith(Prefix))
        return false;

      int prefixLength = Prefix.Length;
      // Example with prefix "g": keywords "g" become "" and the method returns true. With a space
      // required, "g cats" becomes "cats", while "gcats" returns false.
      if (!RequireSpaceAfterPrefix || keywords.Length == prefixLength)
      {
        keywords = keywords.Substring(prefixLength);
        return true;
      }
      else
      {
        // The index is valid here because this branch is only reached when keywords is longer than
        // the prefix.
        if (keywords[prefixLength] == ' ')
        {
          keywords = keywords.Substring(prefixLength + 1);
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// XmlConvert writes lowercase "true" or "false", which LoadConfiguration's TryParse reads
    /// back.
    /// </summary>
    public virtual void SaveConfiguration(XmlWriter writer)
    {
      writer.WriteElementString("Title", Title);
      writer.WriteElementString("AcceptPrefix",
        XmlConvert.ToString(AcceptPrefix));
      writer.WriteElementString("Prefix", Prefix);
      writer.WriteElementString("RequireSpaceAfterPrefix",
        XmlConvert.ToString(RequireSpaceAfterPrefix));
    }
  }
}
