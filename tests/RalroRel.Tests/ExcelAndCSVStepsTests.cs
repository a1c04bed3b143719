using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class ExcelAndCSVStepsTests
	{
		private readonly ServerFixture server;

		public ExcelAndCSVStepsTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// The Excel and CSV steps turn a CSV file into a workbook whose cells they read, add a
		/// worksheet at a position (a blank name becomes "SheetN"), and refuse CSV as the target of
		/// a conversion to Excel; a byte order mark or a quote left open does not spoil the conversion.
		/// </summary>
		[Fact]
		public void TheStepsConvertReadAndAddWorksheets()
		{
			Assert.Null(server.Failure);
			FileData csv = new FileData("prices.csv", Encoding.ASCII.GetBytes("Item,Price\r\nPen,3\r\nInk,12"));
			FileData excel = ExcelAndCSVSteps.ConvertCsvToExcel(csv, CsvFileType.Excel_xlsx);
			Assert.Equal(3, ExcelAndCSVSteps.GetLineCount(excel, CsvFileType.Excel_xlsx));
			Assert.Equal("Ink", ExcelAndCSVSteps.GetValue(excel, CsvFileType.Excel_xlsx, 2, 1));

			FileData book = ExcelAndCSVSteps.CreateNewExcelFile("book", new[] { "Data", "" });
			ExcelAndCSVSteps.AddWorkSheet(book, CsvFileType.Excel_xlsx, "Summary", 0);
			Assert.Equal(3, ExcelAndCSVSteps.GetWorksheetCount(book, CsvFileType.Excel_xlsx));
			Assert.Equal(0, ExcelAndCSVSteps.GetWorksheetIndexFromName(book, CsvFileType.Excel_xlsx, "Summary"));
			Assert.Equal("Sheet2", ExcelAndCSVSteps.GetWorksheetNameFromIndex(book, CsvFileType.Excel_xlsx, 2));

			Assert.Throws<BusinessRuleException>(() => ExcelAndCSVSteps.ConvertCsvToExcel(csv, CsvFileType.Csv));

			// A file saved with a byte order mark keeps the text of its first cell, and a quote left
			// open is read at once rather than holding the conversion.
			FileData marked = new FileData("marked.csv", Encoding.UTF8.GetPreamble().Concat(csv.Contents).ToArray());
			Assert.Equal("Item", ExcelAndCSVSteps.GetValue(ExcelAndCSVSteps.ConvertCsvToExcel(marked, CsvFileType.Excel_xlsx), CsvFileType.Excel_xlsx, 0, 1));
			FileData open = new FileData("open.csv", Encoding.ASCII.GetBytes("Item,Price\r\n\"Pen with a cap and a clip and a spare,3"));
			Assert.True(Task.Run(() => ExcelAndCSVSteps.ConvertCsvToExcel(open, CsvFileType.Excel_xlsx)).Wait(TimeSpan.FromSeconds(30)));
		}
	}
}
