// Stand-in for Aspose.Cells (not served): one row of a worksheet.
using NPOI.SS.UserModel;

namespace Aspose.Cells
{
	public class Row
	{
		private readonly Worksheet worksheet;
		private readonly IRow row;

		internal Row(Worksheet worksheet, IRow row)
		{
			this.worksheet = worksheet;
			this.row = row;
		}

		public int Index
		{
			get { return row.RowNum; }
		}

		public Cell this[int column]
		{
			get { return new Cell(worksheet, row.GetCell(column) ?? row.CreateCell(column)); }
		}

		/// <summary>
		/// The last cell of the row, or null when the row has none.
		/// </summary>
		public Cell LastCell
		{
			get
			{
				ICell cell = row.LastCellNum > 0 ? row.GetCell(row.LastCellNum - 1) : null;
				return cell == null ? null : new Cell(worksheet, cell);
			}
		}
	}
}
