/*
 * Lets the user edit the effect settings of a SlimSmokeHandler and its MyProvider while the
 * effects run. The handler constructor copies every setting into the m_original fields, loads the
 * controls, and only then stores the handler. From then on, each control's change event writes its
 * value straight to the handler or provider, so edits take effect at once. CancelChanges writes
 * the copied values back to undo them. The parameterless constructor only builds the color and
 * action lists and has no handler to update.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using AlneNex.SlimKeys.Utils;

namespace AlneNex.SlimKeys.SlimSmoke
{
	internal partial class SlimSmokeProperties : UserControl
	{

		/// <summary>
		/// Values read from the handler when the panel opens; CancelChanges restores each of them.
		/// </summary>
		private Color m_originalSmokeColor = Color.Empty;
		private Color m_originalHighlightColor = Color.Empty;
		private int m_originalSmokeOpacity;
		private int m_originalHighlightOpacity;

		private int m_originalHighlightOuter;
		private int m_originalHighlightInner;

		private int m_originalUpdateInterval;
		private bool m_originalClearAllProcessWindows;

		VisualStateAction m_originalAction = VisualStateAction.Toggle;
		bool m_originalAffectsSmoke;
		bool m_originalAffectsBlur;
		bool m_originalAffectsHighlight;

		/// <summary>
		/// Stays null until the last step of the handler constructor, and every change event checks
		/// it, so the events raised while that constructor fills the controls write nothing back.
		/// </summary>
		private SlimSmokeHandler m_handler = null;
		#region -- public methods --

		public SlimSmokeProperties()
		{
			InitializeComponent();
			FillComboColors();
			actionCombo.DisplayMember = "Text";
			actionCombo.ValueMember = "Value";
			// DisplayMember and ValueMember are set before DataSource, so SelectedValue returns
			// each item's VisualStateAction, which actionCombo_SelectedIndexChanged casts.
			actionCombo.DataSource = new ComboBoxItem<VisualStateAction>[] {
				new ComboBoxItem<VisualStateAction>("Toggle affected effects", VisualStateAction.Toggle),
				new ComboBoxItem<VisualStateAction>("Enumerate affected effects combinaisons", VisualStateAction.Enumerate),
			};
		}

		public SlimSmokeProperties(SlimSmokeHandler handler)
			: this()
		{
			if (handler == null)
				throw new ArgumentNullException("handler");

			m_originalSmokeColor = handler.MyProvider.SmokeColor;
			m_originalSmokeOpacity = handler.MyProvider.SmokeOpacity;

			m_originalHighlightColor = handler.MyProvider.HighlightColor;
			m_originalHighlightOpacity = handler.MyProvider.HighlightOpacity;
			m_originalHighlightOuter = handler.MyProvider.HighlightOuterWidth;
			m_originalHighlightInner = handler.MyProvider.HighlightInnerWidth;

			m_originalUpdateInterval = handler.MyProvider.UpdateInterval;
			m_originalClearAllProcessWindows = handler.MyProvider.ClearAllProcessWindows;

			m_originalAction = handler.Action;
			m_originalAffectsSmoke = handler.AffectsSmoke;
			m_originalAffectsBlur = handler.AffectsBlur;
			m_originalAffectsHighlight = handler.AffectsHighlight;

			// These assignments raise the controls' change events, but with m_handler still null
			// they at most refresh the percent labels and leave the provider untouched.
			smokeColorCombo.Text = SlimSmokeHandler.ColorName(handler.MyProvider.SmokeColor);
			smokeOpacityTrackBar.Value = handler.MyProvider.SmokeOpacity;

			highlightColorCombo.Text = SlimSmokeHandler.ColorName(handler.MyProvider.HighlightColor);
			highlightOpacityTrackBar.Value = handler.MyProvider.HighlightOpacity;
			outerWidthUpDown.Value = handler.MyProvider.HighlightOuterWidth;
			innerWidthUpDown.Value = handler.MyProvider.HighlightInnerWidth;

			updateIntervalUpDown.Value = handler.MyProvider.UpdateInterval;
			allWindowsCheck.Checked = handler.MyProvider.ClearAllProcessWindows;

			actionCombo.SelectedValue = handler.Action;
			affectsSmokeCheckBox.Checked = handler.AffectsSmoke;
			affectsBlurCheckBox.Checked = handler.AffectsBlur;
			affectsHighlightCheckBox.Checked = handler.AffectsHighlight;

			m_handler = handler;
		}

		public void ApplyChanges()
		{
			if (m_handler == null)
				return;
		}

		/// <summary>
		/// Undoes live edits by writing every saved value back through the handler and provider
		/// setters; it does nothing when the panel was built without a handler.
		/// </summary>
		public void CancelChanges()
		{
			if (m_handler != null) {
				m_handler.MyProvider.SmokeColor = m_originalSmokeColor;
				m_handler.MyProvider.SmokeOpacity = m_originalSmokeOpacity;

				m_handler.MyProvider.HighlightColor = m_originalHighlightColor;
				m_handler.MyProvider.HighlightOpacity = m_originalHighlightOpacity;
				m_handler.MyProvider.HighlightOuterWidth = m_originalHighlightOuter;
				m_handler.MyProvider.HighlightInnerWidth = m_originalHighlightInner;

				m_handler.MyProvider.UpdateInterval = m_originalUpdateInterval;
				m_handler.MyProvider.ClearAllProcessWindows = m_originalClearAllProcessWindows;
				m_handler.Action = m_originalAction;
				m_handler.AffectsSmoke = m_originalAffectsSmoke;
				m_handler.AffectsBlur = m_originalAffectsBlur;
				m_handler.AffectsHighlight = m_originalAffectsHighlight;
			}
		}

		#endregion
		private void FillComboColors()
		{
			// Walks the KnownColor values from ActiveBorder to MenuHighlight, skips Transparent,
			// and adds each name to both color lists in the same order.
			for (KnownColor k = KnownColor.ActiveBorder; k <= KnownColor.MenuHighlight; ++k) {

				Color color = Color.FromKnownColor(k);
				if (color == Color.Transparent)
					continue;

				smokeColorCombo.Items.Add(color.Name);
				highlightColorCombo.Items.Add(color.Name);
			}
		}
		/// <summary>
		/// Owner-draws a color list item. It fills the item's bounds with the named color and
		/// writes the name in black, or in white when brightness is under 0.5. For example, Navy
		/// (0,0,128) has brightness 0.25 and gets white text.
		/// </summary>
		private void anyColorCombo_DrawItem(object sender, DrawItemEventArgs e)
		{
			ComboBox combo = sender as ComboBox;
			try {
				Color color = SlimSmokeHandler.ColorValue((string)combo.Items[e.Index]);
				if (!color.IsEmpty) {
					using (SolidBrush bkgBrush = new SolidBrush(color)) {
						e.Graphics.FillRectangle(bkgBrush, e.Bounds);
					}

					Color stringColor = Color.Black;
					if (color.GetBrightness() < 0.5)
						stringColor = Color.White;

					using (SolidBrush stringBrush = new SolidBrush(stringColor)) {
						e.Graphics.DrawString(
							color.Name,
							e.Font,
							stringBrush,
							e.Bounds.Left + 4f,
							e.Bounds.Top);
					}
				}
			} catch(Exception ex) {
				// Drawing errors, such as reading Items[-1] when DrawItem is raised with index -1,
				// are traced and dropped so that painting goes on.
				Trace.WriteLine("Hidden exception:\n" + ex.ToString());
			}
		}
		/// <summary>
		/// Converts the typed or chosen name with ColorValue; an empty result keeps the provider's
		/// current color.
		/// </summary>
		private void smokeColorCombo_TextChanged(object sender, EventArgs e)
		{
			if (m_handler != null) {
				Color c = SlimSmokeHandler.ColorValue(smokeColorCombo.Text);
				if (!c.IsEmpty) {
					m_handler.MyProvider.SmokeColor = c;
				}
			}
		}
		private void smokeOpacityTrackBar_ValueChanged(object sender, EventArgs e)
		{
			if (m_handler != null) {
				m_handler.MyProvider.SmokeOpacity = smokeOpacityTrackBar.Value;
			}
			// Updated even without a handler, so the percent label always matches the track bar.
			opacityPercentLabel.Text = string.Format("{0}%", smokeOpacityTrackBar.Value);
		}
		private void highlightColorCombo_TextChanged(object sender, EventArgs e)
		{
			if (m_handler != null) {
				Color c = SlimSmokeHandler.ColorValue(highlightColorCombo.Text);
				if (!c.IsEmpty) {
					m_handler.MyProvider.HighlightColor = c;
				}
			}
		}
		private void highlightOpacityTrackBar_ValueChanged(object sender, EventArgs e)
		{
			if (m_handler != null) {
				m_handler.MyProvider.HighlightOpacity = highlightOpacityTrackBar.Value;
			}
			// Uses highlightOpacityLabel for the percent text, which replaces the caption the
			// resources gave it.
			highlightOpacityLabel.Text = string.Format("{0}%", highlightOpacityTrackBar.Value);
		}

		private void outerWidthUpDown_ValueChanged(object sender, EventArgs e)
		{
			if (m_handler != null) {
				// The control's Maximum is 20 (the inner width's is 4096), and the cast drops any
				// fractional part.
				m_handler.MyProvider.HighlightOuterWidth = (int)outerWidthUpDown.Value;
			}
		}
		private void innerWidthUpDown_ValueChanged(object sender, EventArgs e)
		{
			if (m_handler != null) {
				m_handler.MyProvider.HighlightInnerWidth = (int)innerWidthUpDown.Value;
			}
		}
		private void updateIntervalUpDown_ValueChanged(object sender, EventArgs e)
		{
			if (m_handler != null) {
				// The control allows 10 to 60000 in steps of 10 and starts at 200, so the value
				// always fits in an int.
				m_handler.MyProvider.UpdateInterval = decimal.ToInt32(updateIntervalUpDown.Value);
			}
		}

		private void allWindowsCheck_CheckedChanged(object sender, EventArgs e)
		{
			if (m_handler != null) {
				m_handler.MyProvider.ClearAllProcessWindows = allWindowsCheck.Checked;
			}
		}

		private void actionCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (m_handler != null) {
				// Also raised while DataSource is bound in the parameterless constructor;
				// m_handler is null then, so the cast is skipped.
				m_handler.Action = (VisualStateAction)actionCombo.SelectedValue;
			}
		}

		private void affectsSmokeCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (m_handler != null) {
				m_handler.AffectsSmoke = affectsSmokeCheckBox.Checked;
			}
		}

		private void affectsBlurCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (m_handler != null) {
				m_handler.AffectsBlur = affectsBlurCheckBox.Checked;
			}
		}

		private void affectsHighlightCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (m_handler != null) {
				m_handler.AffectsHighlight = affectsHighlightCheckBox.Checked;
			}
		}
	}
}
