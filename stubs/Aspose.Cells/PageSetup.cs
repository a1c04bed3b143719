// Stand-in for Aspose.Cells (not served): the print settings of a worksheet: title rows and columns and
// the header and footer texts (section 0 left, 1 centre, 2 right). An xls file holds one header and one
// footer; first-page and even-page ones need xlsx.
using System;
using System.Text.RegularExpressions;
using NPOI.OpenXmlFormats.Spreadsheet;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace Aspose.Cells
{
	public class PageSetup
	{
		private readonly Workbook workbook;
		private readonly ISheet sheet;

		internal PageSetup(Workbook workbook, ISheet sheet)
		{
			this.workbook = workbook;
			this.sheet = sheet;
		}

		/// <summary>
		/// Sets the picture that the "&amp;G" code of a header or footer section shows.
		/// </summary>
		public void SetPicture(bool isFirst, bool isEven, bool isHeader, int section, byte[] imageData)
		{
			workbook.SetHeaderFooterPicture(sheet, isFirst, isEven, isHeader, section, imageData);
		}

		/// <summary>
		/// The rows printed on every page, such as "$1:$2"; empty for none.
		/// </summary>
		public string PrintTitleRows
		{
			get
			{
				CellRangeAddress rows = sheet.RepeatingRows;
				return rows == null ? string.Empty : "$" + (rows.FirstRow + 1) + ":$" + (rows.LastRow + 1);
			}
			set
			{
				Match match = Regex.Match(value ?? string.Empty, @"^\$?(\d+):\$?(\d+)$");
				sheet.RepeatingRows = match.Success ? new CellRangeAddress(int.Parse(match.Groups[1].Value) - 1, int.Parse(match.Groups[2].Value) - 1, -1, -1) : null;
			}
		}

		/// <summary>
		/// The columns printed on every page, such as "$A:$B"; empty for none.
		/// </summary>
		public string PrintTitleColumns
		{
			get
			{
				CellRangeAddress columns = sheet.RepeatingColumns;
				return columns == null ? string.Empty : "$" + CellReference.ConvertNumToColString(columns.FirstColumn) + ":$" + CellReference.ConvertNumToColString(columns.LastColumn);
			}
			set
			{
				Match match = Regex.Match(value ?? string.Empty, @"^\$?([A-Za-z]+):\$?([A-Za-z]+)$");
				sheet.RepeatingColumns = match.Success ? new CellRangeAddress(-1, -1, CellReference.ConvertColStringToIndex(match.Groups[1].Value), CellReference.ConvertColStringToIndex(match.Groups[2].Value)) : null;
			}
		}

		public bool IsHFDiffFirst
		{
			get { return HeaderFooter(false)?.differentFirst ?? false; }
			set { HeaderFooter(true).differentFirst = value; }
		}

		public bool IsHFDiffOddEven
		{
			get { return HeaderFooter(false)?.differentOddEven ?? false; }
			set { HeaderFooter(true).differentOddEven = value; }
		}

		public string GetHeader(int section)
		{
			return Get(sheet.Header, section);
		}

		public void SetHeader(int section, string script)
		{
			Set(sheet.Header, section, script);
		}

		public string GetFooter(int section)
		{
			return Get(sheet.Footer, section);
		}

		public void SetFooter(int section, string script)
		{
			Set(sheet.Footer, section, script);
		}

		public string GetFirstPageHeader(int section)
		{
			return Get(Xssf.FirstHeader, section);
		}

		public void SetFirstPageHeader(int section, string script)
		{
			Set(Xssf.FirstHeader, section, script);
		}

		public string GetFirstPageFooter(int section)
		{
			return Get(Xssf.FirstFooter, section);
		}

		public void SetFirstPageFooter(int section, string script)
		{
			Set(Xssf.FirstFooter, section, script);
		}

		public string GetEvenHeader(int section)
		{
			return Get(Xssf.EvenHeader, section);
		}

		public void SetEvenHeader(int section, string script)
		{
			Set(Xssf.EvenHeader, section, script);
		}

		public string GetEvenFooter(int section)
		{
			return Get(Xssf.EvenFooter, section);
		}

		public void SetEvenFooter(int section, string script)
		{
			Set(Xssf.EvenFooter, section, script);
		}

		private XSSFSheet Xssf
		{
			get
			{
				var xssf = sheet as XSSFSheet;
				if (xssf == null)
					throw new NotSupportedException("An xls worksheet holds one header and one footer; first-page and even-page ones need xlsx.");
				return xssf;
			}
		}

		private CT_HeaderFooter HeaderFooter(bool create)
		{
			var xssf = sheet as XSSFSheet;
			if (xssf == null)
			{
				if (create)
					throw new NotSupportedException("An xls worksheet holds one header and one footer; first-page and even-page ones need xlsx.");
				return null;
			}
			CT_Worksheet worksheet = xssf.GetCTWorksheet();
			if (worksheet.headerFooter == null && create)
				worksheet.headerFooter = new CT_HeaderFooter();
			return worksheet.headerFooter;
		}

		private static string Get(IHeaderFooter headerFooter, int section)
		{
			switch (section)
			{
				case 0:
					return headerFooter.Left ?? string.Empty;
				case 1:
					return headerFooter.Center ?? string.Empty;
				default:
					return headerFooter.Right ?? string.Empty;
			}
		}

		private static void Set(IHeaderFooter headerFooter, int section, string script)
		{
			switch (section)
			{
				case 0:
					headerFooter.Left = script ?? string.Empty;
					break;
				case 1:
					headerFooter.Center = script ?? string.Empty;
					break;
				default:
					headerFooter.Right = script ?? string.Empty;
					break;
			}
		}
	}
}
