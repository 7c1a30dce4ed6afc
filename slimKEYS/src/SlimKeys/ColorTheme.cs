using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlneNex.SlimKeys
{
	/// <summary>
	/// Colour set for menus, controls and captions; a Transparent field falls back to the form's
	/// own colour.
	/// </summary>
	internal class ColorTheme
	{
		/// <summary>
		/// Initializes a new instance of <see cref="ColorTheme"/>.
		/// </summary>
		/// <param name="name">theme name</param>
		/// <param name="primaryBack">back color of menus etc.</param>
		/// <param name="primaryFore">fore color of menus etc.</param>
		/// <param name="alternateBack">alternate back color of menus etc.</param>
		/// <param name="alternateFore">alternate fore color of menus etc.</param>
		/// <param name="controlBack">back color of controls like radio buttons in tabbed pane</param>
		/// <param name="controlFore">fore color of controls like radio buttons in tabbed pane</param>
		public ColorTheme( String name, Color primaryBack, Color primaryFore, Color alternateBack, Color alternateFore, Color controlBack, Color controlFore )
			: this( name, primaryBack, ControlPaint.Dark(primaryBack), primaryFore, alternateBack, ControlPaint.Dark(alternateBack), alternateFore, controlBack, controlFore,alternateBack,ControlPaint.Dark(alternateBack),alternateFore ) 
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="ColorTheme"/>.
		/// </summary>
		/// <param name="name">theme name</param>
		/// <param name="primaryBack">back color of menus etc.</param>
		/// <param name="primaryGradient">back color of menu when gradient.</param>
		/// <param name="primaryFore">fore color of menus etc.</param>
		/// <param name="alternateBack">alternate back color of menus etc.</param>
		/// <param name="alternateGradient">alternate.back color of menu when gradient.</param>
		/// <param name="alternateFore">alternate fore color of menus etc.</param>
		/// <param name="controlBack">back color of controls like radio buttons in tabbed pane</param>
		/// <param name="controlFore">fore color of controls like radio buttons in tabbed pane</param>
		public ColorTheme( String name, Color primaryBack, Color primaryGradient, Color primaryFore, Color alternateBack, Color alternateGradient, Color alternateFore, Color controlBack, Color controlFore )
			: this( name, primaryBack, primaryGradient, primaryFore, alternateBack, alternateGradient, alternateFore, controlBack, controlFore, alternateBack, alternateGradient, alternateFore )
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="ColorTheme"/>.
		/// </summary>
		/// <param name="name">theme name</param>
		/// <param name="primaryBack">back color of menus etc.</param>
		/// <param name="primaryGradient">back color of menu when gradient.</param>
		/// <param name="primaryFore">fore color of menus etc.</param>
		/// <param name="alternateBack">alternate back color of menus etc.</param>
		/// <param name="alternateGradient">alternate.back color of menu when gradient.</param>
		/// <param name="alternateFore">alternate fore color of menus etc.</param>
		/// <param name="controlBack">back color of controls like radio buttons in tabbed pane</param>
		/// <param name="controlFore">fore color of controls like radio buttons in tabbed pane</param>
		/// <param name="captionBack">back color of multiple document interface (MDI) captions.</param>
		/// <param name="captionGradient">gradient back color of MDI captions.</param>
		/// <param name="captionFore">fore color of MDI captions.</param>
		public ColorTheme( String name, Color primaryBack, Color primaryGradient, Color primaryFore, Color alternateBack, Color alternateGradient, Color alternateFore, Color controlBack, Color controlFore, Color captionBack, Color captionGradient, Color captionFore )
		{
			Name = name;
			PrimaryBackColor = primaryBack;
			PrimaryGradientBackColor = primaryGradient;
			PrimaryForeColor = primaryFore;
			AlternateBackColor = alternateBack;
			AlternateGradientBackColor = alternateGradient;
			AlternateForeColor = alternateFore;
			ControlBackColor = controlBack;
			ControlForeColor = controlFore;
			CaptionBackColor = captionBack;
			CaptionGradientBackColor = captionGradient;
			CaptionForeColor = captionFore;
		}

		/// <summary>
		/// theme name.
		/// </summary>
		public String Name = String.Empty;

		/// <summary>
		/// the color of the back color of toolbar row group.
		/// </summary>
		/// <remarks>
		/// <para><see cref="Color.Transparent"/>: use form's back color.</para>
		/// </remarks>
		public Color PrimaryBackColor = Color.Transparent;

		/// <summary>
		/// the color of the gradiant back color of toolbar row group.
		/// </summary>
		/// <remarks>
		/// <para><see cref="Color.Transparent"/>: use form's back color.</para>
		/// </remarks>
		public Color PrimaryGradientBackColor = Color.Transparent;

		/// <summary>
		/// the color of the fore color of toolbar row group.
		/// </summary>
		/// <remarks>
		/// <para><see cref="Color.Transparent"/>: use form's fore color.</para>
		/// </remarks>
		public Color PrimaryForeColor = Color.Transparent;

		/// <summary>
		/// the color of the back color of toolbar pressed item.
		/// </summary>
		/// <remarks>
		/// <para><see cref="Color.Transparent"/>: use form's back color.</para>
		/// </remarks>
		public Color AlternateBackColor = Color.Transparent;

		/// <summary>
		/// the color of the gradient back color of toolbar pressed item.
		/// </summary>
		/// <remarks>
		/// <para><see cref="Color.Transparent"/>: use form's back color.</para>
		/// </remarks>
		public Color AlternateGradientBackColor = Color.Transparent;

		/// <summary>
		/// the color of the fore color of toolbar pressed item.
		/// </summary>
		/// <remarks>
		/// <para><see cref="Color.Transparent"/>: use form's fore color.</para>
		/// </remarks>
		public Color AlternateForeColor = Color.Transparent;

		/// <summary>
		/// the color of the back color for controls like radio buttons, check boxes etc.
		/// </summary>
		/// <remarks>
		/// <para><see cref="Color.Transparent"/>: use form's back color.</para>
		/// </remarks>
		public Color ControlBackColor = Color.Transparent;

		/// <summary>
		/// the color of the fore color for controls like radio buttons, check boxes etc.
		/// </summary>
		/// <remarks>
		/// <para><see cref="Color.Transparent"/>: use form's fore color.</para>
		/// </remarks>
		public Color ControlForeColor = Color.Transparent;

		/// <summary>
		/// the color of the back color of multiple document interface (MDI) form captions.
		/// </summary>
		/// <remarks>
		/// <para><see cref="Color.Transparent"/>: use form's back color.</para>
		/// </remarks>
		public Color CaptionBackColor = Color.Transparent;

		/// <summary>
		/// the color of the gradient back color of multiple document interface (MDI) form captions.
		/// </summary>
		/// <remarks>
		/// <para><see cref="Color.Transparent"/>: use form's back color.</para>
		/// </remarks>
		public Color CaptionGradientBackColor = Color.Transparent;

		/// <summary>
		/// the color of the fore color of multiple document interface (MDI) form captions.
		/// </summary>
		/// <remarks>
		/// <para><see cref="Color.Transparent"/>: use form's fore color.</para>
		/// </remarks>
		public Color CaptionForeColor = Color.Transparent;

		/// <summary>
		/// theme name.
		/// </summary>
		/// <returns>theme name.</returns>
		public override String ToString()
		{
			// Used as the display text when a theme sits in a list or combo box.
			return Name;
		}

		/////////////////////////////////////////////////////////////////////////

		public static ColorTheme WindowsTheme
		{
			get
			{
				return s_windowsColorTheme;
			}
		}
		/// <summary>
		/// One shared instance built when the type initialises; it reads SystemColors at that
		/// point, and the colours stored in it do not follow later changes to system colours.
		/// </summary>
		private static WindowsColorTheme s_windowsColorTheme = new WindowsColorTheme();

		/// <summary>
		/// Maps the system palette onto the theme slots: Control for menus, Highlight for the
		/// pressed state, Window for controls and the active caption colours for captions.
		/// </summary>
		private class WindowsColorTheme : ColorTheme
		{
			public WindowsColorTheme()
				: base(
					Messages.ColorThemeWindows,
					SystemColors.Control,
					SystemColors.ControlDark,
					SystemColors.ControlText,
					SystemColors.Highlight,
					SystemColors.Highlight,
					SystemColors.HighlightText,
					SystemColors.Window,
					SystemColors.WindowText,
					SystemColors.ActiveCaption,
					SystemColors.GradientActiveCaption,
					SystemColors.ActiveCaptionText
				)
			{
			}
		}
	}
}
