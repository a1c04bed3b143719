// Stand-in for Aspose.Cells (not served): the built-in document properties of a workbook.
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;

namespace Aspose.Cells
{
	public class BuiltInDocumentPropertyCollection
	{
		private readonly Workbook workbook;

		internal BuiltInDocumentPropertyCollection(Workbook workbook)
		{
			this.workbook = workbook;
		}

		/// <summary>
		/// Only the title is here, while Aspose.Cells also has author, subject, keywords and more.
		/// </summary>
		public string Title
		{
			get
			{
				if (workbook.Book is XSSFWorkbook xssf)
					return xssf.GetProperties().CoreProperties.Title;
				return ((HSSFWorkbook)workbook.Book).SummaryInformation?.Title;
			}
			set
			{
				if (workbook.Book is XSSFWorkbook xssf)
				{
					xssf.GetProperties().CoreProperties.Title = value;
					return;
				}
				var hssf = (HSSFWorkbook)workbook.Book;
				if (hssf.SummaryInformation == null)
					hssf.CreateInformationProperties();
				hssf.SummaryInformation.Title = value;
			}
		}
	}
}
