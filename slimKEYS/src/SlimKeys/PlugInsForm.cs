/*
 * Shows the plug-in names in a checked list, pre-checking those whose assembly value is non-null,
 * and after OK records only the changes: newly checked null entries as activated, unchecked
 * non-null entries as disabled. Cancel leaves both lists empty.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace AlneNex.SlimKeys
{
	internal partial class PlugInsForm : BaseGradientForm
	{
		public PlugInsForm()
		{
			InitializeComponent();
		}

		List<String> m_activatedPlugIns = new List<String>();
		public IList<String> ActivatedPlugIns
		{
			get
			{
				return m_activatedPlugIns.AsReadOnly();
			}
		}

		List<String> m_disabledPlugIns = new List<String>();
		public IList<String> DisabledPlugIns
		{
			get
			{
				return m_disabledPlugIns.AsReadOnly();
			}
		}

		public DialogResult ShowDialog( IWin32Window owner, Dictionary<String, Assembly> plugIns )
		{
			PlugInsCheckList.Items.Clear();

			// Cleared on every call, so the lists hold only the latest dialog's outcome.
			m_activatedPlugIns.Clear();
			m_disabledPlugIns.Clear();

			foreach ( String plugInName in plugIns.Keys )
			{
				PlugInsCheckList.Items.Add( plugInName, plugIns[ plugInName ] != null );
			}

			if ( ShowDialog( owner ) == DialogResult.OK )
			{
				for ( int i = 0; i < PlugInsCheckList.Items.Count; i++ )
				{
					String plugInName = (String) PlugInsCheckList.Items[ i ];
					if ( PlugInsCheckList.CheckedIndices.Contains( i ) )
					{
						// A name checked before and still checked is not added; no change
						// happened.
						if ( plugIns[ plugInName ] == null )
						{
							m_activatedPlugIns.Add( plugInName );
						}
					}
					else
					{
						if ( plugIns[ plugInName ] != null )
						{
							m_disabledPlugIns.Add( plugInName );
						}
					}
				}
				return DialogResult.OK;
			}
			else
			{
				return DialogResult.Cancel;
			}
		}
	}
}
