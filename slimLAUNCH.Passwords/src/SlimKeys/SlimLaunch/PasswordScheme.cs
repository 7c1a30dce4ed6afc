using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace AlneNex.SlimKeys.SlimLaunch
{
	/// <summary>
	/// Settings of the password generator: the length and the kinds of characters used. The
	/// provider keeps a simple and a complex scheme.
	/// </summary>
	internal class PasswordScheme
	{
		public const int MinimumLength = 4;
		public const int MaximumLength = 1024;

		private const string LowercaseCharacters = "abcdefghijklmnopqrstuvwxyz";
		private const string UppercaseCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
		private const string DigitCharacters = "0123456789";
		private const string SymbolCharacters = "!\"#$%&'()*+,-./:;<=>?@[\\]^_`{|}~";
		private const string WebSafeSymbolCharacters = "-_.~";

		private int m_length;
		private bool m_lowercaseLetters = true;
		private bool m_uppercaseLetters = true;
		private bool m_digits = true;
		private bool m_symbols;
		private bool m_webSafeSymbols;

		/// <summary>
		/// A simple scheme makes 8 letters and digits; a complex one 16 characters of all kinds.
		/// </summary>
		public PasswordScheme(bool simple)
		{
			m_length = simple ? 8 : 16;
			m_symbols = !simple;
		}

		/// <summary>
		/// Kept within MinimumLength..MaximumLength, the range of the generation form.
		/// </summary>
		public int Length
		{
			get { return m_length; }
			set { m_length = Math.Max(MinimumLength, Math.Min(MaximumLength, value)); }
		}

		public bool LowercaseLetters
		{
			get { return m_lowercaseLetters; }
			set { m_lowercaseLetters = value; }
		}

		public bool UppercaseLetters
		{
			get { return m_uppercaseLetters; }
			set { m_uppercaseLetters = value; }
		}

		public bool Digits
		{
			get { return m_digits; }
			set { m_digits = value; }
		}

		public bool Symbols
		{
			get { return m_symbols; }
			set { m_symbols = value; }
		}

		public bool WebSafeSymbols
		{
			get { return m_webSafeSymbols; }
			set { m_webSafeSymbols = value; }
		}

		/// <summary>
		/// The characters a password is made of; lowercase letters when no kind is chosen.
		/// </summary>
		public string Characters
		{
			get
			{
				StringBuilder chars = new StringBuilder();
				if (m_lowercaseLetters)
					chars.Append(LowercaseCharacters);
				if (m_uppercaseLetters)
					chars.Append(UppercaseCharacters);
				if (m_digits)
					chars.Append(DigitCharacters);
				if (m_symbols)
					chars.Append(SymbolCharacters);
				else if (m_webSafeSymbols)
					chars.Append(WebSafeSymbolCharacters);
				return chars.Length > 0 ? chars.ToString() : LowercaseCharacters;
			}
		}

		public string Generate()
		{
			string chars = Characters;
			byte[] random = new byte[m_length * 4];
			RandomNumberGenerator.Create().GetBytes(random);
			StringBuilder password = new StringBuilder(m_length);
			for (int i = 0; i < m_length; i++)
				password.Append(chars[(int)(BitConverter.ToUInt32(random, i * 4) % (uint)chars.Length)]);
			return password.ToString();
		}

		/// <summary>
		/// Reads the child elements written by Save; missing or invalid ones keep their value.
		/// </summary>
		public void Load(XmlNode node)
		{
			int length;
			XmlNode child = node.SelectSingleNode("Length");
			if (child != null && int.TryParse(child.InnerText, out length))
				Length = length;
			m_lowercaseLetters = LoadFlag(node, "LowercaseLetters", m_lowercaseLetters);
			m_uppercaseLetters = LoadFlag(node, "UppercaseLetters", m_uppercaseLetters);
			m_digits = LoadFlag(node, "Digits", m_digits);
			m_symbols = LoadFlag(node, "Symbols", m_symbols);
			m_webSafeSymbols = LoadFlag(node, "WebSafeSymbols", m_webSafeSymbols);
		}

		public void Save(XmlWriter writer)
		{
			writer.WriteElementString("Length", m_length.ToString());
			writer.WriteElementString("LowercaseLetters", m_lowercaseLetters.ToString());
			writer.WriteElementString("UppercaseLetters", m_uppercaseLetters.ToString());
			writer.WriteElementString("Digits", m_digits.ToString());
			writer.WriteElementString("Symbols", m_symbols.ToString());
			writer.WriteElementString("WebSafeSymbols", m_webSafeSymbols.ToString());
		}

		private static bool LoadFlag(XmlNode node, string name, bool value)
		{
			XmlNode child = node.SelectSingleNode(name);
			bool flag;
			if (child != null && bool.TryParse(child.InnerText, out flag))
				return flag;
			return value;
		}
	}
}
