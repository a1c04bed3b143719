// Stand-in for Aspose.Cells (not served): a workbook, held as an NPOI workbook (XSSF for xlsx, HSSF for
// xls); CSV is written from the active worksheet.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Aspose.Cells
{
	/// <summary>
	/// Keeps everything in one NPOI workbook; a new one is xlsx with one sheet named Sheet1.
	/// Loading reads from a copy of the caller's stream. Save chooses the writer by format. When
	/// xls and xlsx are crossed, Convert builds a new workbook holding only the sheets, values,
	/// styles, sizes, headers and footers. For that reason, saving as xls throws if the workbook
	/// has charts or header and footer pictures. For xlsx with either of these, NPOI writes the
	/// file and the extras are then added to that package. CSV covers only the active sheet, with
	/// formatted values and evaluated formulas, CRLF line ends and UTF-8 without a BOM.
	/// GetCellStyle reuses one NPOI style per Key, and Copy clears that cache.
	/// </summary>
	public class Workbook
	{
		private readonly Dictionary<string, ICellStyle> cellStyles = new Dictionary<string, ICellStyle>();
		private readonly HeaderFooterPictures headerFooterPictures = new HeaderFooterPictures();
		private readonly Dictionary<string, Style> namedStyles = new Dictionary<string, Style>();
		private readonly Dictionary<ISheet, Charts.ChartCollection> charts = new Dictionary<ISheet, Charts.ChartCollection>();

		public Workbook()
		{
			Book = new XSSFWorkbook();
			Book.CreateSheet("Sheet1");
			Worksheets = new WorksheetCollection(this);
		}

		public Workbook(Stream stream, LoadOptions loadOptions)
		{
			// NPOI may close the stream it reads; the caller's stream stays open for another try.
			var copy = new MemoryStream();
			stream.CopyTo(copy);
			copy.Position = 0;
			if (loadOptions != null && loadOptions.LoadFormat == LoadFormat.Excel97To2003)
				Book = new HSSFWorkbook(copy);
			else
				Book = new XSSFWorkbook(copy);
			Worksheets = new WorksheetCollection(this);
		}

		internal IWorkbook Book { get; private set; }

		public WorksheetCollection Worksheets { get; private set; }

		public BuiltInDocumentPropertyCollection BuiltInDocumentProperties
		{
			get { return new BuiltInDocumentPropertyCollection(this); }
		}

		/// <summary>
		/// A new style with the workbook's default formatting.
		/// </summary>
		public Style CreateStyle()
		{
			return new Style(this);
		}

		/// <summary>
		/// The style that was given this name, or null.
		/// </summary>
		public Style GetNamedStyle(string name)
		{
			Style style;
			return name != null && namedStyles.TryGetValue(name, out style) ? style : null;
		}

		internal void SetNamedStyle(string name, Style style)
		{
			namedStyles[name] = style;
		}

		/// <summary>
		/// Makes this workbook a copy of the source workbook.
		/// </summary>
		public void Copy(Workbook source)
		{
			using (var stream = new MemoryStream())
			{
				source.Book.Write(stream, true);
				stream.Position = 0;
				Book = source.Book is HSSFWorkbook ? new HSSFWorkbook(stream) : (IWorkbook)new XSSFWorkbook(stream);
			}
			cellStyles.Clear();
		}

		/// <summary>
		/// Saves in the format that the file's extension names: xls, csv, html, pdf, else xlsx.
		/// </summary>
		public void Save(string fileName)
		{
			switch (Path.GetExtension(fileName).ToLowerInvariant())
			{
				case ".xls":
					Save(fileName, SaveFormat.Excel97To2003);
					break;
				case ".csv":
					Save(fileName, SaveFormat.CSV);
					break;
				case ".htm":
				case ".html":
					Save(fileName, SaveFormat.Html);
					break;
				case ".pdf":
					Save(fileName, SaveFormat.Pdf);
					break;
				default:
					Save(fileName, SaveFormat.Xlsx);
					break;
			}
		}

		public void Save(string fileName, SaveFormat saveFormat)
		{
			using (var stream = File.Create(fileName))
				Save(stream, saveFormat);
		}

		public void Save(string fileName, SaveOptions saveOptions)
		{
			using (var stream = File.Create(fileName))
				Save(stream, saveOptions);
		}

		public void Save(Stream stream, SaveFormat saveFormat)
		{
			if (saveFormat == SaveFormat.CSV)
			{
				Save(stream, new TxtSaveOptions(saveFormat));
				return;
			}
			if (saveFormat == SaveFormat.Html)
			{
				HtmlWriter.Write(Book, stream);
				return;
			}
			if (saveFormat == SaveFormat.Pdf)
			{
				PdfWriter.Write(this, stream);
				return;
			}
			IWorkbook book = Book;
			if (saveFormat == SaveFormat.Excel97To2003 && !(book is HSSFWorkbook))
			{
				if (!headerFooterPictures.IsEmpty)
					throw new NotSupportedException("Header and footer pictures are written to xlsx files only.");
				foreach (var sheetCharts in charts.Values)
				{
					if (sheetCharts.Count > 0)
						throw new NotSupportedException("Charts are written to xlsx files only.");
				}
				book = Convert(new HSSFWorkbook());
			}
			else if (saveFormat == SaveFormat.Xlsx && !(book is XSSFWorkbook))
				book = Convert(new XSSFWorkbook());
			bool hasCharts = false;
			foreach (var sheetCharts in charts.Values)
				hasCharts |= sheetCharts.Count > 0;
			if (saveFormat == SaveFormat.Xlsx && (hasCharts || !headerFooterPictures.IsEmpty))
			{
				using (var package = new MemoryStream())
				{
					book.Write(package, true);
					if (!headerFooterPictures.IsEmpty)
						headerFooterPictures.WriteTo(package, book);
					if (hasCharts)
					{
						using (var document = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Open(package, true))
							Charts.ChartWriter.WriteTo(document, book, charts);
					}
					package.Position = 0;
					package.CopyTo(stream);
				}
				return;
			}
			book.Write(stream, true);
		}

		public void Save(Stream stream, SaveOptions saveOptions)
		{
			var txtOptions = saveOptions as TxtSaveOptions;
			if (txtOptions == null || txtOptions.SaveFormat != SaveFormat.CSV)
			{
				Save(stream, saveOptions.SaveFormat);
				return;
			}
			var text = new StringBuilder();
			if (Book.NumberOfSheets > 0)
			{
				ISheet sheet = Book.GetSheetAt(Math.Max(0, Book.ActiveSheetIndex));
				var formatter = new DataFormatter();
				IFormulaEvaluator evaluator = Book.GetCreationHelper().CreateFormulaEvaluator();
				for (int r = 0; r <= sheet.LastRowNum; r++)
				{
					IRow row = sheet.GetRow(r);
					int count = row == null ? 0 : row.LastCellNum;
					for (int c = 0; c < count; c++)
					{
						if (c > 0)
							text.Append(txtOptions.Separator);
						ICell cell = row.GetCell(c);
						string value = cell == null ? string.Empty : formatter.FormatCellValue(cell, evaluator);
						text.Append(Quote(value, txtOptions));
					}
					text.Append("\r\n");
				}
			}
			byte[] bytes = new UTF8Encoding(false).GetBytes(text.ToString());
			stream.Write(bytes, 0, bytes.Length);
		}

		private static string Quote(string value, TxtSaveOptions options)
		{
			bool quote = options.QuoteType == TxtValueQuoteType.Always
				|| value.IndexOf(options.Separator) >= 0 || value.IndexOf('"') >= 0 || value.IndexOf('\n') >= 0 || value.IndexOf('\r') >= 0;
			return quote ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
		}

		/// <summary>
		/// Copies the sheets, values, formulas, styles, column widths, row heights, headers and footers into a workbook of
		/// the other format.
		/// </summary>
		private IWorkbook Convert(IWorkbook target)
		{
			var converted = new Workbook(target);
			for (int i = 0; i < Book.NumberOfSheets; i++)
			{
				ISheet from = Book.GetSheetAt(i);
				ISheet to = target.CreateSheet(from.SheetName);
				to.Header.Left = from.Header.Left;
				to.Header.Center = from.Header.Center;
				to.Header.Right = from.Header.Right;
				to.Footer.Left = from.Footer.Left;
				to.Footer.Center = from.Footer.Center;
				to.Footer.Right = from.Footer.Right;
				int maxColumn = 0;
				for (int r = 0; r <= from.LastRowNum; r++)
				{
					IRow fromRow = from.GetRow(r);
					if (fromRow == null)
						continue;
					IRow toRow = to.CreateRow(r);
					if (fromRow.IsFormatted || fromRow.Height != from.DefaultRowHeight)
						toRow.Height = fromRow.Height;
					maxColumn = Math.Max(maxColumn, fromRow.LastCellNum);
					foreach (ICell fromCell in fromRow.Cells)
					{
						ICell toCell = toRow.CreateCell(fromCell.ColumnIndex);
						Cell.CopyValue(fromCell, toCell);
						toCell.CellStyle = converted.GetCellStyle(StyleConverter.FromNpoi(Book, fromCell.CellStyle));
					}
				}
				for (int c = 0; c < maxColumn; c++)
					to.SetColumnWidth(c, from.GetColumnWidth(c));
			}
			if (target.NumberOfSheets > 0)
				target.SetActiveSheet(Math.Max(0, Math.Min(Book.ActiveSheetIndex, target.NumberOfSheets - 1)));
			return target;
		}

		private Workbook(IWorkbook book)
		{
			Book = book;
			Worksheets = new WorksheetCollection(this);
		}

		internal Charts.ChartCollection GetCharts(ISheet sheet)
		{
			Charts.ChartCollection sheetCharts;
			if (!charts.TryGetValue(sheet, out sheetCharts))
			{
				sheetCharts = new Charts.ChartCollection();
				charts[sheet] = sheetCharts;
			}
			return sheetCharts;
		}

		internal void SetHeaderFooterPicture(ISheet sheet, bool isFirst, bool isEven, bool isHeader, int section, byte[] data)
		{
			if (!(sheet is XSSFSheet))
				throw new NotSupportedException("Header and footer pictures are written to xlsx files only.");
			headerFooterPictures.Set(sheet, isFirst, isEven, isHeader, section, data);
		}

		/// <summary>
		/// One NPOI style per distinct formatting, so that setting styles cell by cell does not run
		/// into the format's style limit.
		/// </summary>
		internal ICellStyle GetCellStyle(Style style)
		{
			string key = StyleConverter.Key(style);
			ICellStyle cellStyle;
			if (!cellStyles.TryGetValue(key, out cellStyle))
			{
				cellStyle = StyleConverter.ToNpoi(Book, style);
				cellStyles[key] = cellStyle;
			}
			return cellStyle;
		}
	}
}
