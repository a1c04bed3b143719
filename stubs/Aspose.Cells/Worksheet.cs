// Stand-in for Aspose.Cells (not served): one worksheet.
using NPOI.SS.UserModel;

namespace Aspose.Cells
{
	public class Worksheet
	{
		internal Worksheet(Workbook workbook, ISheet sheet)
		{
			Workbook = workbook;
			Sheet = sheet;
			Cells = new Cells(this);
			Outline = new Outline(sheet);
			PageSetup = new PageSetup(workbook, sheet);
		}

		public Workbook Workbook { get; private set; }

		internal ISheet Sheet { get; private set; }

		public string Name
		{
			get { return Sheet.SheetName; }
			set { Workbook.Book.SetSheetName(Index, value); }
		}

		public int Index
		{
			get { return Workbook.Book.GetSheetIndex(Sheet); }
		}

		public Cells Cells { get; private set; }

		public Outline Outline { get; private set; }

		public PageSetup PageSetup { get; private set; }

		/// <summary>
		/// The charts of the worksheet; they are kept by the workbook, so every lookup of the sheet sees them.
		/// </summary>
		public Charts.ChartCollection Charts
		{
			get { return Workbook.GetCharts(Sheet); }
		}

		public bool IsVisible
		{
			get { return !Workbook.Book.IsSheetHidden(Index); }
			set { Workbook.Book.SetSheetHidden(Index, value ? SheetState.Visible : SheetState.Hidden); }
		}

		/// <summary>
		/// Sets the width of the column to fit its widest content.
		/// </summary>
		public void AutoFitColumn(int column)
		{
			Sheet.AutoSizeColumn(column);
		}

		/// <summary>
		/// Sets the height of the row to fit its content, wrapped text included.
		/// </summary>
		public void AutoFitRow(int row)
		{
			IRow sheetRow = Sheet.GetRow(row);
			if (sheetRow != null)
				sheetRow.Height = -1;
		}

		public void AutoFitRows()
		{
			for (int r = 0; r <= Sheet.LastRowNum; r++)
				AutoFitRow(r);
		}
	}
}
