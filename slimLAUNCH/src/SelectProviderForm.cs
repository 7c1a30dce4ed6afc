/*
 * Shows a borderless modal list of item providers and returns the one the user picks. The
 * constructor lays out a details list with name and description columns, then InitializeDialog
 * adds OK and Cancel buttons placed from the client size. ShowDialog(manager, providers) fills the
 * list with only the providers that are ILaunchableItemProvider, selects the first row and runs
 * the modal loop. Activating a row closes the form with OK, and the list's image list is disposed
 * with the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimLaunch
{
    /// <summary>
    /// Modal picker that returns the slimLAUNCH item provider chosen for a new source or item.
    /// </summary>
    internal class SelectProviderForm : BaseGradientForm
    {
        private ListView ProvidersListView;

        public SelectProviderForm()
        {
            this.ProvidersListView = new ListView();
            this.SuspendLayout();

            this.ProvidersListView.Name = "ProvidersListView";
            this.ProvidersListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.ProvidersListView.Location = new Point(12, 40);
            this.ProvidersListView.Size = new Size(396, 180);
            this.ProvidersListView.View = View.Details;
            this.ProvidersListView.HeaderStyle = ColumnHeaderStyle.None;
            this.ProvidersListView.FullRowSelect = true;
            this.ProvidersListView.MultiSelect = false;
            this.ProvidersListView.HideSelection = false;
            // This form owns the image list and frees it in Dispose; icons are added to it under
            // each provider's name.
            this.ProvidersListView.SmallImageList = new ImageList();
            this.ProvidersListView.Columns.Add("Name", 150);
            this.ProvidersListView.Columns.Add("Description", 240);
            this.ProvidersListView.TabIndex = 0;
            this.ProvidersListView.ItemActivate += new EventHandler(ProvidersListView_ItemActivate);

            this.ClientSize = new Size(420, 268);
            this.Controls.Add(this.ProvidersListView);
            this.Name = "SelectProviderForm";
            this.Text = "Select a slimLAUNCH source type";
            // InitializeDialog places the buttons from ClientSize, so it must come after
            // ClientSize is set. With 420 by 268, OK lands at (236, 230) and Cancel at (328, 230).
            InitializeDialog(this);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Gives a dialog of this plug-in its OK and Cancel buttons at the bottom right, no border
        /// and a place in the middle of the screen (it is shown without an owner).
        /// </summary>
        internal static void InitializeDialog(Form form)
        {
            string[] names = { "ok", "cancel" };
            DialogResult[] results = { DialogResult.OK, DialogResult.Cancel };
            for (int i = 0; i < 2; i++)
            {
                SlimKeysButton button = new SlimKeysButton();
                button.Name = names[i] + "Button";
                button.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                // An 80-pixel button on a 92-pixel step leaves 12 pixels between the buttons and
                // 12 from the right edge (328 + 80 = 408).
                button.Location = new Point(form.ClientSize.Width - 184 + i * 92, form.ClientSize.Height - 38);
                button.Size = new Size(80, 26);
                button.Text = results[i].ToString();
                button.DialogResult = results[i];
                // Numbering from the current control count puts the buttons after the list in tab
                // order.
                button.TabIndex = form.Controls.Count;
                form.Controls.Add(button);
            }
            // These lookups depend on the names built in the loop above.
            form.AcceptButton = (IButtonControl)form.Controls["okButton"];
            form.CancelButton = (IButtonControl)form.Controls["cancelButton"];
            form.FormBorderStyle = FormBorderStyle.None;
            form.MaximizeBox = false;
            form.MinimizeBox = false;
            form.StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <param name="manager">The manager whose colours the dialog uses.</param>
        /// <param name="providers">Providers that implement ILaunchableItemProvider.</param>
        /// <returns>The selected provider, or null if the dialog was cancelled.</returns>
        public ILaunchableItemProvider ShowDialog(HotKeyManager manager, HotKeyHandlerProvider[] providers)
        {
            manager.UpdateColors(this);
            foreach (HotKeyHandlerProvider p in providers)
            {
                // Entries that are not launchable item providers are skipped without notice.
                ILaunchableItemProvider provider = p as ILaunchableItemProvider;
                if (provider == null)
                    continue;
                if (provider.Icon != null)
                    this.ProvidersListView.SmallImageList.Images.Add(provider.Name, provider.Icon);
                this.ProvidersListView.Items.Add(new ProviderListViewItem(provider));
            }
            // Preselecting the first row lets OK return it without a click. With an empty list
            // nothing is selected, so OK returns null.
            if (this.ProvidersListView.Items.Count > 0)
                this.ProvidersListView.Items[0].Selected = true;

            // The selection is read only when the dialog ends with OK.
            if (ShowDialog() == DialogResult.OK && this.ProvidersListView.SelectedItems.Count > 0)
                return ((ProviderListViewItem)this.ProvidersListView.SelectedItems[0]).Provider;
            return null;
        }

        private void ProvidersListView_ItemActivate(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it, just as the OK button does.
            this.DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                this.ProvidersListView.SmallImageList.Dispose();
            base.Dispose(disposing);
        }
    }
}
