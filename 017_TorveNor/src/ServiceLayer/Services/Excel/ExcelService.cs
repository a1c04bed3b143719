namespace TorveNor.ServiceLayer.Services.Excel
{
	using System.Text;
	using TorveNor.Data.DataTypes;
	using TorveNor.Design.Flow.CoreSteps.StandardSteps;
	using TorveNor.ServiceLayer.Utilities;
	using TorveNor.Utilities;
	using TorveNor.Utilities.Data;

	/// <summary>
	/// Converts between Excel workbooks and CSV text.
	/// </summary>
	public class ExcelService : AuthenticatedService, IExcelService
	{
		public static IExcelService Instance => ServicesHolder.GetService<IExcelService>(() => new ExcelService());

		/// <summary>
		/// The first worksheet of the workbook as CSV text.
		/// </summary>
		public string ExcelToCsv(AbstractUserContext user, byte[] input, ExcelFileType fileType)
		{
			FileData csv = ExcelUtility.ConvertExcelToCsv(new FileData("input", input), ToCsvFileType(fileType), false, false);
			return Encoding.UTF8.GetString(csv.Contents);
		}

		/// <summary>
		/// The CSV text as a workbook in the format fileType names.
		/// </summary>
		public byte[] CSVToExcel(AbstractUserContext user, string data, ExcelFileType fileType)
		{
			FileData excel = ExcelUtility.ConvertCsvToExcel(new FileData("input", Encoding.UTF8.GetBytes(data ?? string.Empty)), ToCsvFileType(fileType), false, false);
			return excel.Contents;
		}

		private static CsvFileType ToCsvFileType(ExcelFileType fileType)
		{
			switch (fileType)
			{
				case ExcelFileType.Excel_xls:
					return CsvFileType.Excel_xls;
				case ExcelFileType.Excel_xlsx:
					return CsvFileType.Excel_xlsx;
				default:
					return CsvFileType.Csv;
			}
		}
	}
}
