/*
 * Shows an item's name above a text box holding a launch command, and returns the edited text when
 * the dialog ends with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimLaunch
{
    /// <summary>
    /// Asks for the command an item is launched with, which the item then remembers.
    /// </summary>
    internal class NewCommandForm : BaseGradientForm
    {
        private Label ItemNameLabel;
        private TextBox CommandTextBox;

        public NewCommandForm()
        {
            this.ItemNameLabel = new Label();
            this.CommandTextBox = new TextBox();
            // Layout is suspended while the controls are set up and resumed at the end, with one
            // layout pass forced by PerformLayout.
            this.SuspendLayout();

            this.ItemNameLabel.Name = "ItemNameLabel";
            // Anchored left and right, so the label and the text box widen with the form; 336 wide
            // at x 12 leaves a 12-pixel margin on each side of the 360-pixel client width.
            this.ItemNameLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            // A long item name is cut off with an ellipsis.
            this.ItemNameLabel.AutoEllipsis = true;
            this.ItemNameLabel.BackColor = Color.Transparent;
            this.ItemNameLabel.Location = new Point(12, 40);
            this.ItemNameLabel.Size = new Size(336, 20);

            this.CommandTextBox.Name = "CommandTextBox";
            this.CommandTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.CommandTextBox.Location = new Point(12, 64);
            this.CommandTextBox.Size = new Size(336, 20);
            this.CommandTextBox.TabIndex = 0;

            this.ClientSize = new Size(360, 134);
            this.Controls.Add(this.ItemNameLabel);
            this.Controls.Add(this.CommandTextBox);
            this.Name = "NewCommandForm";
            this.Text = "New launch command";
            SelectProviderForm.InitializeDialog(this);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <returns>The new command, or an empty string if the dialog was cancelled.</returns>
        public string ShowDialog(IWin32Window owner, string itemName, string command)
        {
            this.ItemNameLabel.Text = itemName;
            this.CommandTextBox.Text = command;
            if (ShowDialog(owner) == DialogResult.OK)
                return this.CommandTextBox.Text;
            // A cancelled dialog and an OK with an emptied text box both give an empty string, so
            // callers cannot tell them apart.
            return string.Empty;
        }
    }
}
