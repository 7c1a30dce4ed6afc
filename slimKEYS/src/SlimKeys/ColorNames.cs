/*
 * Holds one named set of UI color settings as twelve plain string fields, with no logic of its
 * own; each field starts as an empty string rather than null.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Drawing.Drawing2D;


namespace AlneNex.SlimKeys
{
	/// <summary>Names for UI colors</summary>
	internal class ColorNames
	{
		/// <summary>
		/// Callers can read any field, including an unassigned one, without a null check.
		/// </summary>
		public string Name = string.Empty;
		public string PrimaryBackColor = string.Empty;
		public string PrimaryGradientBackColor = string.Empty;
		public string PrimaryForeColor = string.Empty;
		public string AlternateBackColor = string.Empty;
		public string AlternateGradientBackColor = string.Empty;
		public string AlternateForeColor = string.Empty;
		public string ControlBackColor = string.Empty;
		public string ControlForeColor = string.Empty;
		public string CaptionBackColor = string.Empty;
		public string CaptionGradientBackColor = string.Empty;
		public string CaptionForeColor = string.Empty;
	}
}
