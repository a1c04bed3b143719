/*
 * Holds one matrix cell: the intersection data behind it, the row and column headers that own it,
 * its sizes and a formatted caption. Value, DataRowCount and DisplayData read through
 * IntersectionData and fall back to null, 0 or an empty array when it is missing. Setting
 * IsCollapsed runs CellToggleAction so a view can react.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Report;
using TorveNor;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Drawing;
using TorveNor.Design.Report.Matrix;
using NorbeTix.UI.Controls.Matrix;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
	public class CellInfo
	{
		private bool isCollapsed;

		public HeaderInfo OwningColumn { get; set; }

		public HeaderInfo OwningRow { get; set; }

		/// <summary>
		/// The sizing of the columns that go in the cell
		/// </summary>
		public MatrixCellSizeMode ItemSizeMode { get; set; }

		public IntersectionData IntersectionData { get; set; }

		public Double Width { get; set; }

		public Double Height { get; set; }

		public Double ItemWidth { get; set; }

		public Double ItemHeight { get; set; }

		public CellInfo()
		{
		}

		public CellInfo(IntersectionData intersection, String valueFormat)
			: this()
		{
			// ValueFormat must be set before UpdateCaption, because UpdateCaption reads both it
			// and Value. This constructor is the only place the caption is built, so later changes
			// to IntersectionData or ValueFormat leave Caption as it was.
			this.IntersectionData = intersection;
			this.ValueFormat = valueFormat;
			this.UpdateCaption();
		}
		public Decimal? Value
		{
			get
			{
				return IntersectionData?.ComputedValue;
			}
		}

		public string ValueFormat { get; set; }

		public Int64 DataRowCount
		{
			get
			{
				return this.IntersectionData != null ? this.IntersectionData.DataRowCount : 0;
			}
		}

		public Brush BorderBrush { get; set; }

		public DataDimensionType DimensionType { get; set; }

		/// <summary>
		/// The 0-index of the column of the owning column.
		/// </summary>
		public Int32 ColumnIndex
		{
			get
			{
				// -1 marks a cell with no owning column; RowIndex does the same for rows.
				return this.OwningColumn == null ? -1 : this.OwningColumn.Index;
			}
		}

		/// <summary>
		/// The 0-index of the row of the owning row.
		/// </summary>
		public Int32 RowIndex
		{
			get
			{
				return this.OwningRow == null ? -1 : this.OwningRow.Index;
			}
		}
		public string Caption { get; set; }

		/// <summary>
		/// Set isCollapsed and also toggle controls
		/// </summary>
		public bool IsCollapsed
		{
			get
			{
				return isCollapsed;
			}
			set
			{
				isCollapsed = value;
				// Unlike HeaderInfo.IsCollapsed, the action runs on every set, even when the value
				// does not change.
				if (this.CellToggleAction != null)
					this.CellToggleAction();
			}
		}

		public Action CellToggleAction;

		public IEnumerable<IntersectionDisplayData> DisplayData
		{
			get
			{
				if (this.IntersectionData != null && this.IntersectionData.DisplayData != null)
					return this.IntersectionData.DisplayData;
				return new IntersectionDisplayData[0];
			}
		}

		private void UpdateCaption()
		{
			// With no value, Caption stays null. A blank format becomes "{0}" and is stored back,
			// so 12.5 formats as "12.5" in a culture that uses a period.
			if (!this.Value.HasValue)
				return;
			if (String.IsNullOrWhiteSpace(this.ValueFormat))
				this.ValueFormat = "{0}";
			this.Caption = String.Format(this.ValueFormat, this.Value);
		}
	}
}
