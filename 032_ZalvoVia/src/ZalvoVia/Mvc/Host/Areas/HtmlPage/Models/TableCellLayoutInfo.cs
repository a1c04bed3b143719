/*
 * Turns a matrix cell template into a layout record with its grid position, at most one span, the
 * visible items, the style and the null-value behaviour. UseMergeData and HasValue start false,
 * and nothing here sets them.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Report.Matrix;
using TorveNor;
using MatrixTemplate = TorveNor.Design.Report.Matrix.IntersectionTemplate;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
	class TableCellLayoutInfo
	{
		public TableCellLayoutInfo(MatrixTemplate.CellTemplate cellTemplate)
		{
			this.Row = cellTemplate.Row;
			this.Column = cellTemplate.Column;
			// Only one span applies, chosen by direction: vertical keeps the row span,
			// horizontal the column span. For any other direction both spans stay 0.
			if (cellTemplate.SpanDirection == MatrixTemplate.SpanDirection.Vertical)
			{
				this.RowSpan = cellTemplate.RowSpan;
				this.RowSpanBehavior = cellTemplate.RowSpanBehavior;
			}
			else if (cellTemplate.SpanDirection == MatrixTemplate.SpanDirection.Horizontal)
			{
				this.ColumnSpan = cellTemplate.ColumnSpan;
				this.ColumnSpanBehavior = cellTemplate.ColumnSpanBehavior;
			}
			// Hidden items are dropped, and the new list is a separate copy, so changing it leaves
			// the template's Items as they were.
			this.CellDataTemplateList = new List<MatrixTemplate.CellDataTemplate>(cellTemplate.Items.Where(i => !i.IsHidden));
			this.Style = cellTemplate.Style;
			this.NullValueBehavior = cellTemplate.NullValueBehavior;
		}

		public List<MatrixTemplate.CellDataTemplate> CellDataTemplateList { get; private set; }
		public MatrixTemplate.CellTemplateStyle Style { get; private set; }

		/// <summary>
		/// Row and Column have public setters, unlike Style and the item list, so they can be
		/// changed after construction.
		/// </summary>
		public int Row { get; set; }

		public int Column { get; set; }

		public int RowSpan { get; set; }

		public int ColumnSpan { get; set; }

		public MatrixTemplate.SpanBehavior RowSpanBehavior { get; set; }

		public MatrixTemplate.SpanBehavior ColumnSpanBehavior { get; set; }

		public MatrixTemplate.CellBehavior NullValueBehavior { get; private set; }

		public bool UseMergeData { get; set; }

		public bool HasValue { get; set; }
	}
}
