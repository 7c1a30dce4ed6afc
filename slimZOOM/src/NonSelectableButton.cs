namespace AlneNex.SlimKeys.SlimZoom
{
	using System.Windows.Forms;

	/// <summary>
	/// A Button control that cannot be selected by the user.
	/// Intended for use by the viewport.
	/// </summary>
	public class NonSelectableButton : Button
	{
		/// <summary>
		/// Initializes a new instance of the NonSelectableButton class.
		/// </summary>
		public NonSelectableButton()
		{
			// Clearing the Selectable style stops the button from taking focus, so clicking it
			// leaves keyboard focus where it was.
			this.SetStyle(ControlStyles.Selectable, false);
		}
	}
}
