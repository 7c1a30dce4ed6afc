/*
 * Takes typed text, has the SlimLaunch handler filter its items by it, and lists the matches in an
 * owner-drawn list box that the keyboard drives to launch, edit or extend them. The constructor
 * pauses the handler's updates and restores the saved position and size, and closing the form
 * resumes updates and releases the drawing objects and idle workers. Each text change runs
 * UpdateList, which passes the text to the handler, cancels pending draw workers and refills the
 * list with the first match selected. Brushes and the bold font are made on the first item draw
 * from the manager's colors. A worker pool guarded by m_lock lets completed
 * DrawItemBackgroundWorkers redraw an item's extra content only if they were not cancelled
 * meanwhile.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimLaunch {
	/// <summary>
	/// This form is the display interface for the SlimLaunch hotkey.
	/// </summary>
	internal partial class SlimLaunchForm : BaseGradientForm {
		private StringBuilder m_command = new StringBuilder();
		private SlimLaunchHotKeyHandler m_handler;
		/// <summary>
		/// Shown in StandardOptionsLabel when the form is built.
		/// </summary>
		private readonly string DefaultOptions = Messages.LaunchShortcuts;
		/// <summary>
		/// Idle workers ready for reuse; GetWorker takes from here and each completed worker is
		/// cleared and put back.
		/// </summary>
		private readonly Queue<DrawItemBackgroundWorker> m_availableWorkers = new Queue<DrawItemBackgroundWorker>();
		/// <summary>
		/// Workers whose result is still wanted; a completed worker draws only while it is in this
		/// list, so clearing it cancels pending draws without stopping the workers.
		/// </summary>
		private readonly List<DrawItemBackgroundWorker> m_busyWorkers = new List<DrawItemBackgroundWorker>();
		/// <summary>
		/// Guards both worker collections, since GetWorker, CancelWorkers and worker completions
		/// all change them.
		/// </summary>
		private Object m_lock = new Object();

		/// <summary>
		/// These brushes and m_boldFont stay null until CreateDrawingObjects runs on the first item
		/// draw, and are disposed and nulled when the form closes.
		/// </summary>
		private SolidBrush m_foreColorBrush;
		private SolidBrush m_backColorBrush;
		private SolidBrush m_selectedForeColorBrush;
		private SolidBrush m_selectedBackColorBrush;
		private Font m_boldFont;

		public SlimLaunchForm() { InitializeComponent(); }

		/// <summary>
		/// PauseUpdate here is balanced by ResumeUpdate in OnFormClosed, so the handler's updates
		/// stay paused for as long as this form is open.
		/// </summary>
		public SlimLaunchForm(SlimLaunchHotKeyHandler handler) : this() {
			//setup the form
			if(handler == null) throw new ArgumentNullException("handler");
			m_handler = handler;

			//pause the updates in the provider while we are processing here to prevent us from losing what we were doing
			m_handler.PauseUpdate();
			
			//move the form if location is available
			if(handler.LastLocation != SlimLaunchHotKeyHandler.EmptyPoint) {
				// A failure here is traced and ignored, leaving the form at its default position.
				try {
					this.StartPosition = FormStartPosition.Manual;
					this.Location = handler.LastLocation;
				} catch(Exception e) {
					System.Diagnostics.Trace.WriteLine("[EX] SlimLaunchForm.ShowDialog: Changing location or start position threw an error.");
					System.Diagnostics.Trace.WriteLine(e.Message);
				}
			}

			//collect the current size and use that to reset the size if there is a saved size
			if(!handler.LastSize.IsEmpty) {
				// As with the location, a failure only leaves the designer's size in place.
				try {
					this.Size = handler.LastSize;
				} catch(Exception e) {
					System.Diagnostics.Trace.WriteLine("[EX] SlimLaunchForm.ShowDialog: Changing size threw an error.");
					System.Diagnostics.Trace.WriteLine(e.Message);
				}
			}

			//set some common defaults
			StandardOptionsLabel.Text = DefaultOptions;

			//clear the command and get ready for input
			CommandTextBox.Text = String.Empty;
			CommandTextBox.Focus();

			//update our colors
			handler.Provider.Manager.UpdateColors(this);
		}

		/// <summary>
		/// Activating on show gives the form keyboard focus, which the key handling below depends
		/// on.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e) {
			if(this.Visible) this.Activate();
			base.OnVisibleChanged(e);
		}

		/// <summary>
		/// Busy workers are dropped first so that any completion arriving later skips drawing; only
		/// the idle workers are disposed here.
		/// </summary>
		protected override void OnFormClosed(FormClosedEventArgs e) {
			base.OnFormClosed(e);
			if(m_handler != null) m_handler.ResumeUpdate();

			//cleanup
			m_busyWorkers.Clear();
			foreach(DrawItemBackgroundWorker worker in m_availableWorkers) worker.Dispose();
			m_availableWorkers.Clear();

			if(m_foreColorBrush != null) { m_foreColorBrush.Dispose(); m_foreColorBrush = null; }
			if(m_backColorBrush != null) { m_backColorBrush.Dispose(); m_backColorBrush = null; }
			if(m_selectedBackColorBrush != null) { m_selectedBackColorBrush.Dispose(); m_selectedBackColorBrush = null; }
			if(m_selectedForeColorBrush != null) { m_selectedForeColorBrush.Dispose(); m_selectedForeColorBrush = null; }
			if(m_boldFont != null) { m_boldFont.Dispose(); m_boldFont = null; }
		}

		/// <summary>
		/// Draws the first line: the name in bold, 38 px from the left to leave room for the icon,
		/// then the last launch command in brackets 5 px after the measured name. For a name 60 px
		/// wide at bounds.X 0 the command starts at X 103. Needs m_boldFont, so
		/// CreateDrawingObjects must have run.
		/// </summary>
		internal void DrawItem(LaunchableItem item, Graphics graphics, Rectangle bounds, Font font, Brush backColor, Brush foreColor) {
			graphics.FillRectangle(backColor, bounds);

			String line1 = item.Name;
			PointF location = new PointF(bounds.Location.X + 38, bounds.Y + 3);
			graphics.DrawString(line1, m_boldFont, foreColor, location);
			location.X += graphics.MeasureString(line1, m_boldFont).Width + 5f;
			if(item.LastLaunchCommand.Length > 0) graphics.DrawString(String.Format("[{0}]", item.LastLaunchCommand), font, foreColor, location);
		}

		internal void DrawItemExtra(LaunchableItem item, Graphics graphics, Rectangle bounds, Font font, Brush backColor, Brush foreColor) {
			item.DrawIcon(graphics, bounds.X + 3, bounds.Y + 3);
			graphics.DrawString(item.Description, font, foreColor, bounds.X + 38, bounds.Y + 19);
		}

		private void CommandTextBox_TextChanged(object sender, EventArgs e) {
			UpdateList();
		}

		/// <summary>
		/// The handler's command is updated before MatchingItems is read, and workers are cancelled
		/// before the items are cleared so a late completion cannot draw an item that is gone.
		/// Selecting index 0 raises SelectedIndexChanged, which refreshes the tips; an empty list
		/// clears them instead.
		/// </summary>
		private void UpdateList() {
			if(m_handler == null) return;

			m_handler.UpdateCommand(CommandTextBox.Text);
			CancelWorkers();

			MatchingItemListBox.BeginUpdate();
			try {
				MatchingItemListBox.Items.Clear();
				foreach(LaunchableItem item in m_handler.MatchingItems) MatchingItemListBox.Items.Add(item);

				if(MatchingItemListBox.Items.Count == 0) HideToolTips();
				else MatchingItemListBox.SelectedIndex = 0;
			} finally {
				MatchingItemListBox.EndUpdate();
			}
		}

		/// <summary>
		/// Enter launches with whatever modifiers are held, so Alt+Enter reaches the command prompt
		/// in LaunchItem; the other keys act only with no modifier or with Control alone.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e) {
			if(m_handler != null) {
				if(e.KeyCode == Keys.Enter) {
					e.Handled = true;
					e.SuppressKeyPress = true;
					LaunchableItem selected = MatchingItemListBox.SelectedItem as LaunchableItem;
					if(selected != null) LaunchItem(selected, e.Modifiers);
				} else if(e.Modifiers == Keys.None) {
					if(e.KeyCode == Keys.Escape) {
						e.Handled = true;
						e.SuppressKeyPress = true;
						this.Close();
					} else if(e.KeyCode == Keys.Up) {
						e.Handled = true;
						e.SuppressKeyPress = true;
						MoveSelection(-1);
					} else if(e.KeyCode == Keys.Down) {
						e.Handled = true;
						MoveSelection(1);
					} else if(e.KeyCode == Keys.PageUp) {
						e.Handled = true;
						e.SuppressKeyPress = true;
						// A page is the number of whole rows that fit, e.g. a 200 px list with 40
						// px rows moves 5 items.
						int pageSize = MatchingItemListBox.Height / MatchingItemListBox.ItemHeight;
						MoveSelection(-pageSize);
					} else if(e.KeyCode == Keys.PageDown) {
						e.Handled = true;
						e.SuppressKeyPress = true;
						int pageSize = MatchingItemListBox.Height / MatchingItemListBox.ItemHeight;
						MoveSelection(pageSize);
					} else if(e.KeyCode == Keys.Insert) {
						e.Handled = true;
						e.SuppressKeyPress = true;
						AddProvider();
					}
				} else if(e.Modifiers == Keys.Control) {
					if(e.KeyCode == Keys.X) {
						e.Handled = true;
						e.SuppressKeyPress = true;
						LaunchableItem selected = MatchingItemListBox.SelectedItem as LaunchableItem;
						// Forgetting the last command and refilling the list also moves the
						// selection back to the first match.
						if(selected != null) {
							selected.LastLaunchCommand = String.Empty;
							UpdateList();
						}
					} else if(e.KeyCode == Keys.T) {
						e.Handled = true;
						e.SuppressKeyPress = true;
						LaunchableItem selected = MatchingItemListBox.SelectedItem as LaunchableItem;
						if(selected != null) AddSlimLaunchThisHotKey(selected);
					} else if(e.KeyCode == Keys.PageDown) {
						e.Handled = true;
						e.SuppressKeyPress = true;
						if(MatchingItemListBox.Items.Count > 0) MatchingItemListBox.SelectedIndex = MatchingItemListBox.Items.Count - 1;
					} else if(e.KeyCode == Keys.PageUp) {
						e.Handled = true;
						e.SuppressKeyPress = true;
						// Scrolls to the top as well as selecting the first item.
						if(MatchingItemListBox.Items.Count > 0) MatchingItemListBox.TopIndex = MatchingItemListBox.SelectedIndex = 0;
					}
				}

				//let the selected item process any other key combinations
				if(!e.Handled && (e.Control || e.Alt)) {
					// Any Ctrl or Alt combination not handled above goes to the selected item, and
					// the form closes when the item reports it handled the key.
					LaunchableItem selected = MatchingItemListBox.SelectedItem as LaunchableItem;
					if(selected != null && selected.ProcessKey(m_handler.Provider.Manager, e.KeyCode, e.Modifiers)) this.Close();
				}
			}
			base.OnKeyDown(e);
		}

		protected override void OnKeyUp(KeyEventArgs e) {
			e.Handled = true;
			base.OnKeyUp(e);
		}

		/// <summary>
		/// Closes this form before the edit dialog opens. The hot key gets its own clone of the
		/// item: if EditHandler is accepted the clone is registered with a new hot key, otherwise
		/// it is disposed. With no provider instance nothing happens and the form stays open.
		/// </summary>
		private void AddSlimLaunchThisHotKey(LaunchableItem selected) {
			if(selected == null) throw new ArgumentNullException("selected");

			SlimLaunchThisHotKeyHandlerProvider provider = SlimLaunchThisHotKeyHandlerProvider.Instance;
			if(provider != null) {
				this.Close();

				Keys key = Keys.None;
				Keys modifiers = Keys.None;
				LaunchableItem item = selected.Clone();
				// An item that cannot be copied (Clone returns null) gets no hot key.
				if(item == null) return;
				SlimLaunchThisHotKeyHandler handler = new SlimLaunchThisHotKeyHandler(provider, item);
				if(m_handler.Provider.Manager.EditHandler(ref key, ref modifiers, handler)) {
					m_handler.Provider.Manager.AddHotKey(m_handler.Provider.Manager.CreateHotKey(key, modifiers), handler);
					return;
				}
				item.Dispose();
			}
		}

		/// <summary>
		/// Lets the user pick a source provider and edit a new source; an accepted source is
		/// started, given 500 ms, added to the handler's sources and then paused, while a cancelled
		/// edit disposes it.
		/// </summary>
		private void AddProvider() {
			using(SelectProviderForm form = new SelectProviderForm()) {
				ILaunchableItemProvider provider = form.ShowDialog(m_handler.Provider.Manager, m_handler.Provider.Manager.GetProviders(typeof(ILaunchableItemProvider)));
				if(provider != null) {
					ILaunchableItemSource source = provider.CreateSource();
					if(source == null) {
						m_handler.Provider.Manager.DisplayAlert("Error creating new source", "The source provider did not return a valid source.");
					} else if(source.Edit(m_handler.Provider.Manager)) {
						source.StartUpdate();
						Thread.Sleep(500);
						m_handler.Sources.Add(source);
						source.PauseUpdate();
					} else {
						source.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Does nothing without a selection and clamps to the list bounds: from index 2 a change of
		/// -5 selects 0, and with 4 items a change of +5 from index 3 stays at 3, so no update is
		/// made.
		/// </summary>
		private void MoveSelection(int change) {
			if(MatchingItemListBox.SelectedIndex >= 0) {
				int index = MatchingItemListBox.SelectedIndex + change;
				if(index < 0) index = 0;
				else if(index >= MatchingItemListBox.Items.Count) index = MatchingItemListBox.Items.Count - 1;

				if(index != MatchingItemListBox.SelectedIndex) {
					MatchingItemListBox.BeginUpdate();
					try {
						MatchingItemListBox.SelectedIndex = index;
					} finally {
						MatchingItemListBox.EndUpdate();
					}
				}
			}
		}

		/// <summary>
		/// Only recorded while visible, so the moves and resizes made in the constructor and before
		/// showing do not overwrite the saved values.
		/// </summary>
		protected override void OnLocationChanged(EventArgs e) {
			if(this.Visible && m_handler != null) m_handler.LastLocation = this.Location;
			base.OnLocationChanged(e);
		}

		protected override void OnSizeChanged(EventArgs e) {
			if(this.Visible && m_handler != null) m_handler.LastSize = this.Size;
			base.OnSizeChanged(e);
		}

		/// <summary>
		/// Index is negative when there is no item to draw. A selected row uses the alternate
		/// colors; both lines are drawn with the same brushes.
		/// </summary>
		private void MatchingItemListBox_DrawItem(object sender, DrawItemEventArgs e) {
			if(e.Index < 0) return;

			LaunchableItem item = MatchingItemListBox.Items[e.Index] as LaunchableItem;
			CreateDrawingObjects(e.Font);

			Brush backColor = m_backColorBrush;
			Brush foreColor = m_foreColorBrush;
			if((e.State & DrawItemState.Selected) == DrawItemState.Selected) {
				backColor = m_selectedBackColorBrush;
				foreColor = m_selectedForeColorBrush;
			}

			DrawItem(item, e.Graphics, e.Bounds, e.Font, backColor, foreColor);
			DrawItemExtra(item, e.Graphics, e.Bounds, e.Font, backColor, foreColor);
		}

		/// <summary>
		/// Draws the worker's extra content with a fresh Graphics only if the worker was not
		/// cancelled; in every case the worker is cleared and returned to the idle queue under the
		/// lock.
		/// </summary>
		void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
			DrawItemBackgroundWorker worker = sender as DrawItemBackgroundWorker;

			//since the draw method is called on another thread (actually a lot of them),
			//we need to make sure it is not being routed or causing an error (it can since
			//items can get removed at a random time)
			lock(m_lock) {
				if(m_busyWorkers.Contains(worker)) {
					using(Graphics gr = MatchingItemListBox.CreateGraphics()) {
						DrawItemExtra(worker.Item, gr, worker.Bounds, worker.Font, worker.BackColor, worker.ForeColor);
					}
					m_busyWorkers.Remove(worker);
				}
				worker.Clear();
				m_availableWorkers.Enqueue(worker);
			}
		}

		/// <summary>
		/// Each object is made once per form, the font from the first draw's font, so later color
		/// or font changes are not picked up until the form is reopened.
		/// </summary>
		private void CreateDrawingObjects(Font font) {
			if(m_boldFont == null) m_boldFont = new Font(font, FontStyle.Bold);
			if(m_foreColorBrush == null) m_foreColorBrush = new SolidBrush(m_handler.Provider.Manager.ControlForeColor);
			if(m_backColorBrush == null) m_backColorBrush = new SolidBrush(m_handler.Provider.Manager.ControlBackColor);
			if(m_selectedBackColorBrush == null) m_selectedBackColorBrush = new SolidBrush(m_handler.Provider.Manager.AlternateBackColor);
			if(m_selectedForeColorBrush == null) m_selectedForeColorBrush = new SolidBrush(m_handler.Provider.Manager.AlternateForeColor);
		}

		private void HideToolTips() {
			ExtraOptionsLabel.Text = String.Empty;
		}

		private void UpdateToolTips(string extraTips, int y) {
			ExtraOptionsLabel.Text = extraTips;
		}

		/// <summary>
		/// Shows the keys the selected item supports in ExtraOptionsLabel.
		/// </summary>
		private void MatchingItemListBox_SelectedIndexChanged(object sender, EventArgs e) {
			LaunchableItem selected = MatchingItemListBox.SelectedItem as LaunchableItem;
			if(selected != null) UpdateToolTips(selected.SupportedKeys, MatchingItemListBox.GetItemRectangle(MatchingItemListBox.SelectedIndex).Y);
		}

		private void MatchingItemListBox_DoubleClick(object sender, EventArgs e) {
			if(m_handler == null) return;

			LaunchableItem selected = MatchingItemListBox.SelectedItem as LaunchableItem;
			// Keys.LButton carries no Alt bit, so a double click never prompts for a new command.
			if(selected != null) LaunchItem(selected, Keys.LButton);
		}

		/// <summary>
		/// The text is read before Close. With Alt the user edits the command, seeded with the
		/// typed text; an empty result cancels the launch, and the Alt bit is removed before the
		/// item sees the modifiers. Launch failures are shown as an alert rather than thrown.
		/// </summary>
		private void LaunchItem(LaunchableItem item, Keys modifiers) {
			string command = CommandTextBox.Text;
			this.Close();

			//alt lets the user enter a new command before launching
			if((modifiers & Keys.Alt) == Keys.Alt) {
				using(NewCommandForm form = new NewCommandForm()) {
					m_handler.Provider.Manager.UpdateColors(form);
					command = form.ShowDialog(null, item.Name, command);
				}
				if(command.Length == 0) return;
				modifiers &= ~Keys.Alt;
			}

			try {
				item.Launch(m_handler.Provider.Manager, command, modifiers);
			} catch(Exception e) {
				m_handler.Provider.Manager.DisplayAlert(String.Format(Messages.LaunchErrorFormat, item.Name), e.Message);
			}
		}

		/// <summary>
		/// Reuses an idle worker or makes one, subscribing the completion handler once at creation;
		/// either way it is marked busy so its completion will draw.
		/// </summary>
		private DrawItemBackgroundWorker GetWorker() {
			lock(m_lock) {
				DrawItemBackgroundWorker worker = null;
				if(m_availableWorkers.Count > 0) {
					worker = m_availableWorkers.Dequeue();
				} else {
					worker = new DrawItemBackgroundWorker();
					worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
				}
				m_busyWorkers.Add(worker);
				return worker;
			}
		}

		/// <summary>
		/// Only forgets the busy workers; they keep running, but their completions skip drawing.
		/// </summary>
		private void CancelWorkers() {
			lock(m_lock) {
				m_busyWorkers.Clear();
			}
		}
	}
}
