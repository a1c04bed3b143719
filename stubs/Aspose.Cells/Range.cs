// Stand-in for Aspose.Cells (not served): a rectangle of cells.
using NPOI.SS.Util;

namespace Aspose.Cells
{
	public class Range
	{
		internal Range(Worksheet worksheet, int firstRow, int firstColumn, int rowCount, int columnCount)
		{
			Worksheet = worksheet;
			FirstRow = firstRow;
			FirstColumn = firstColumn;
			RowCount = rowCount;
			ColumnCount = columnCount;
		}

		public Worksheet Worksheet { get; private set; }

		public int FirstRow { get; private set; }

		public int FirstColumn { get; private set; }

		public int RowCount { get; private set; }

		public int ColumnCount { get; private set; }

		public void Merge()
		{
			if (RowCount * ColumnCount > 1)
				Worksheet.Sheet.AddMergedRegion(new CellRangeAddress(FirstRow, FirstRow + RowCount - 1, FirstColumn, FirstColumn + ColumnCount - 1));
		}

		/// <summary>
		/// Applies to each cell only the parts of the style that the flag names.
		/// </summary>
		public void ApplyStyle(Style style, StyleFlag flag)
		{
			// Only bold, the two alignments, wrapping and the four side borders are copied here,
			// whereas Aspose.Cells also applies the other parts its StyleFlag can name, such as
			// font colour, size, name and shading.
			for (int r = FirstRow; r < FirstRow + RowCount; r++)
			{
				for (int c = FirstColumn; c < FirstColumn + ColumnCount; c++)
				{
					Cell cell = Worksheet.Cells[r, c];
					Style cellStyle = cell.GetStyle();
					if (flag.FontBold)
						cellStyle.Font.IsBold = style.Font.IsBold;
					if (flag.HorizontalAlignment)
						cellStyle.HorizontalAlignment = style.HorizontalAlignment;
					if (flag.VerticalAlignment)
						cellStyle.VerticalAlignment = style.VerticalAlignment;
					if (flag.WrapText)
						cellStyle.IsTextWrapped = style.IsTextWrapped;
					if (flag.Borders)
					{
						foreach (BorderType side in new[] { BorderType.TopBorder, BorderType.BottomBorder, BorderType.LeftBorder, BorderType.RightBorder })
							cellStyle.SetBorder(side, style.Borders[side].LineStyle, style.Borders[side].Color);
					}
					cell.SetStyle(cellStyle);
				}
			}
		}

		public void SetStyle(Style style)
		{
			for (int r = FirstRow; r < FirstRow + RowCount; r++)
			{
				for (int c = FirstColumn; c < FirstColumn + ColumnCount; c++)
					Worksheet.Cells[r, c].SetStyle(style);
			}
		}
	}
}
