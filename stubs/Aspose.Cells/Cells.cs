// Stand-in for Aspose.Cells (not served): the cells of a worksheet; rows and columns count from 0.
using System;
using NPOI.SS.UserModel;

namespace Aspose.Cells
{
	public class Cells
	{
		private readonly Worksheet worksheet;

		internal Cells(Worksheet worksheet)
		{
			this.worksheet = worksheet;
			Rows = new RowCollection(worksheet);
		}

		private ISheet Sheet
		{
			get { return worksheet.Sheet; }
		}

		public Cell this[int row, int column]
		{
			get { return new Cell(worksheet, GetRow(row).GetCell(column) ?? GetRow(row).CreateCell(column)); }
		}

		/// <summary>
		/// The cell if it holds anything, else null.
		/// </summary>
		public Cell CheckCell(int row, int column)
		{
			ICell cell = Sheet.GetRow(row)?.GetCell(column);
			return cell == null ? null : new Cell(worksheet, cell);
		}

		public RowCollection Rows { get; private set; }

		/// <summary>
		/// The index of the last row that holds cells, or -1 for an empty sheet.
		/// </summary>
		public int MaxRow
		{
			get { return Sheet.PhysicalNumberOfRows == 0 ? -1 : Sheet.LastRowNum; }
		}

		public void InsertRow(int rowIndex)
		{
			if (Sheet.PhysicalNumberOfRows > 0 && rowIndex <= Sheet.LastRowNum)
				Sheet.ShiftRows(rowIndex, Sheet.LastRowNum, 1);
		}

		public void DeleteRow(int rowIndex)
		{
			IRow row = Sheet.GetRow(rowIndex);
			if (row != null)
				Sheet.RemoveRow(row);
			if (Sheet.PhysicalNumberOfRows > 0 && rowIndex < Sheet.LastRowNum)
				Sheet.ShiftRows(rowIndex + 1, Sheet.LastRowNum, -1);
		}

		/// <summary>
		/// Deletes the rows up to the last used one that hold no value.
		/// </summary>
		public void DeleteBlankRows()
		{
			for (int r = Sheet.LastRowNum; r >= 0; r--)
			{
				IRow row = Sheet.GetRow(r);
				bool blank = true;
				if (row != null)
				{
					foreach (ICell cell in row.Cells)
					{
						if (cell.CellType != CellType.Blank && !(cell.CellType == CellType.String && string.IsNullOrEmpty(cell.StringCellValue)))
						{
							blank = false;
							break;
						}
					}
				}
				if (blank)
					DeleteRow(r);
			}
		}

		/// <summary>
		/// Moves the cells from the column on to the right by the given number of columns.
		/// </summary>
		public void InsertColumns(int columnIndex, int totalColumns)
		{
			if (totalColumns <= 0)
				return;
			int lastColumn = columnIndex - 1;
			for (int r = 0; r <= Sheet.LastRowNum; r++)
			{
				IRow row = Sheet.GetRow(r);
				if (row == null)
					continue;
				lastColumn = Math.Max(lastColumn, row.LastCellNum - 1);
				for (int c = row.LastCellNum - 1; c >= columnIndex; c--)
				{
					ICell from = row.GetCell(c);
					if (from == null)
						continue;
					ICell to = row.GetCell(c + totalColumns) ?? row.CreateCell(c + totalColumns);
					Cell.CopyValue(from, to);
					to.CellStyle = from.CellStyle;
					row.RemoveCell(from);
				}
			}
			// The column widths move with the cells.
			for (int c = lastColumn; c >= columnIndex; c--)
				Sheet.SetColumnWidth(c + totalColumns, Sheet.GetColumnWidth(c));
		}

		public void SetColumnWidthPixel(int column, int pixels)
		{
			// Excel widths are in 1/256 of a character; a character of the default font is 7 pixels.
			Sheet.SetColumnWidth(column, (int)Math.Round(pixels / 7.0 * 256));
		}

		public int GetColumnWidthPixel(int column)
		{
			return (int)Math.Round(Sheet.GetColumnWidth(column) / 256.0 * 7);
		}

		public int GetRowHeightPixel(int row)
		{
			IRow sheetRow = Sheet.GetRow(row);
			return (int)Math.Round((sheetRow == null ? Sheet.DefaultRowHeightInPoints : sheetRow.HeightInPoints) / 0.75);
		}

		public void SetRowHeightPixel(int row, int pixels)
		{
			GetRow(row).HeightInPoints = pixels * 0.75f;
		}

		/// <summary>
		/// The range of totalRows by totalColumns cells from the given first cell.
		/// </summary>
		public Range CreateRange(int firstRow, int firstColumn, int totalRows, int totalColumns)
		{
			return new Range(worksheet, firstRow, firstColumn, totalRows, totalColumns);
		}

		internal IRow GetRow(int row)
		{
			return Sheet.GetRow(row) ?? Sheet.CreateRow(row);
		}
	}
}
