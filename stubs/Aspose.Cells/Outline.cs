// Stand-in for Aspose.Cells (not served): the outline (grouping) settings of a worksheet.
using NPOI.SS.UserModel;

namespace Aspose.Cells
{
	public class Outline
	{
		private readonly ISheet sheet;

		internal Outline(ISheet sheet)
		{
			this.sheet = sheet;
		}

		/// <summary>
		/// Whether the summary row of a group stands below its detail rows.
		/// </summary>
		public bool SummaryRowBelow
		{
			get { return sheet.RowSumsBelow; }
			set { sheet.RowSumsBelow = value; }
		}
	}
}
