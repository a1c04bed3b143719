// Stand-in for Aspose.Pdf (not served): saves a PDF as an Excel XML Spreadsheet 2003 workbook: one worksheet per
// page, one row per line of the page's text read by PdfPig in reading order.
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;

namespace Aspose.Pdf
{
	/// <summary>
	/// Every line of a page becomes a Row, blank lines too. Control characters that XML 1.0 cannot
	/// hold are removed, and a line left empty gives a Row with no Cell. All data is typed String.
	/// </summary>
	internal static class ExcelWriter
	{
		private const string SpreadsheetNamespace = "urn:schemas-microsoft-com:office:spreadsheet";

		public static void Write(byte[] pdfBytes, Stream output)
		{
			XmlWriterSettings settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true };
			using (var pdf = UglyToad.PdfPig.PdfDocument.Open(pdfBytes))
			using (XmlWriter xml = XmlWriter.Create(output, settings))
			{
				xml.WriteStartDocument();
				xml.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");
				xml.WriteStartElement("Workbook", SpreadsheetNamespace);
				xml.WriteAttributeString("xmlns", "ss", null, SpreadsheetNamespace);
				for (int number = 1; number <= pdf.NumberOfPages; number++)
				{
					xml.WriteStartElement("Worksheet", SpreadsheetNamespace);
					xml.WriteAttributeString("ss", "Name", SpreadsheetNamespace, "Page " + number);
					xml.WriteStartElement("Table", SpreadsheetNamespace);
					string text = ContentOrderTextExtractor.GetText(pdf.GetPage(number), true);
					foreach (string line in text.Replace("\r\n", "\n").Split('\n'))
					{
						xml.WriteStartElement("Row", SpreadsheetNamespace);
						string value = Regex.Replace(line, @"[\x00-\x08\x0B\x0C\x0E-\x1F]", "");
						if (value.Length > 0)
						{
							xml.WriteStartElement("Cell", SpreadsheetNamespace);
							xml.WriteStartElement("Data", SpreadsheetNamespace);
							xml.WriteAttributeString("ss", "Type", SpreadsheetNamespace, "String");
							xml.WriteString(value);
							xml.WriteEndElement();
							xml.WriteEndElement();
						}
						xml.WriteEndElement();
					}
					xml.WriteEndElement();
					xml.WriteEndElement();
				}
				xml.WriteEndElement();
				xml.WriteEndDocument();
			}
		}
	}
}
