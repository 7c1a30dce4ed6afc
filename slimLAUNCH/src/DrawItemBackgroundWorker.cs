/*
 * A BackgroundWorker that carries one launchable item and the brushes, font and bounds for drawing
 * it, and refreshes that item on its background thread by calling UpdateInformation. Callers set
 * the properties, start the worker, and can reset everything with Clear before reuse.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AlneNex.SlimKeys.SlimLaunch;

namespace AlneNex.SlimKeys.SlimLaunch
{
	internal class DrawItemBackgroundWorker : BackgroundWorker
	{
		public DrawItemBackgroundWorker()
			: base()
		{
			// Nothing to do here.
		}

		#region Properties

		public Brush BackColor
		{
			get { return m_backColor; }
			set { m_backColor = value; }
		}

		public Rectangle Bounds
		{
			get { return m_bounds; }
			set { m_bounds = value; }
		}

		public Font Font
		{
			get { return m_font; }
			set { m_font = value; }
		}

		public Brush ForeColor
		{
			get { return m_foreColor; }
			set { m_foreColor = value; }
		}

		/// <summary>
		/// Stored for the caller; nothing in this class reads or compares it.
		/// </summary>
		public int Generation
		{
			get { return m_generation; }
			set { m_generation = value; }
		}

		public LaunchableItem Item
		{
			get { return m_item; }
			set { m_item = value; }
		}

		/// <summary>
		/// Resets every field to its default, with Generation back to 0.
		/// </summary>
		public void Clear()
		{
			m_item = null;
			m_bounds = Rectangle.Empty;
			m_font = null;
			m_backColor = null;
			m_foreColor = null;
			m_generation = 0;
		}

		#endregion

		protected override void OnDoWork(DoWorkEventArgs e)
		{
			// A worker with no item does nothing when run.
			if (m_item != null)
			{
				m_item.UpdateInformation();
			}
		}

		private LaunchableItem m_item;
		private Rectangle m_bounds;
		private Font m_font;
		private Brush m_backColor;
		private Brush m_foreColor;
		private int m_generation;
	}
}
