/*
 * A list view item that shows a fixed message inside the given group.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Security.Principal;
using AlneNex.SlimKeys.Tracing;
using Microsoft.Win32;

namespace AlneNex.SlimKeys
{
	internal class EmptyGroupListViewItem : ListViewItem
	{

		public EmptyGroupListViewItem(ListViewGroup group)
			: base(Messages.EmptyHotKeyProvider, group)
		{
			// The base constructor has already received the group by the time this check rejects
			// null.
			if (group == null)
				throw new ArgumentNullException("group");
		}
	}
}
