/*
 * Event data naming the grid columns that changed; the parameterless constructor leaves
 * ChangedColumns null until a caller sets it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Collections;
using System.Windows;
using System.Windows.Controls.Primitives;
using NorbeTix.UI.Themes;
using TorveNor.Design.Report;
using TorveNor.Utilities;

namespace NorbeTix.UI.Controls.DataGrid
{
	public class ColumnsChangedEventArgs : EventArgs
	{
		public ColumnsChangedEventArgs()
		{
		}

		public ColumnsChangedEventArgs(IEnumerable<string> changedColumns)
		{
			// Keeps the sequence reference as given, without copying or enumerating it.
			ChangedColumns = changedColumns;
		}

		public IEnumerable<String> ChangedColumns { get; set; }
	}
}
