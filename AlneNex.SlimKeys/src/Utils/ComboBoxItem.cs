using System;

namespace AlneNex.SlimKeys.Utils
{
	/// <summary>
	/// Little class used to assign hidden value to drop-down list's items.
	/// </summary>
	public class ComboBoxItem<ValueType>
	{
		private string m_text;
		private ValueType m_value;

		public ComboBoxItem(string text, ValueType value)
		{
			m_text = text;
			m_value = value;
		}

		public string Text
		{
			get
			{
				return m_text;
			}
		}

		public ValueType Value
		{
			get
			{
				return m_value;
			}
		}

		public override string ToString()
		{
			return m_text;
		}
	}
}
