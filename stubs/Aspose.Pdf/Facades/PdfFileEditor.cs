// Stand-in for Aspose.Pdf (not served): joins, splits and trims documents, handing on to PDFsharp's page
// import. Page numbers count from 1.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace Aspose.Pdf.Facades
{
	public class PdfFileEditor
	{
		/// <summary>
		/// Writes the pages of all inputs, in order, into one document.
		/// </summary>
		public bool Concatenate(Stream[] inputStreams, Stream outputStream)
		{
			using (var output = new PdfDocument())
			{
				foreach (Stream input in inputStreams)
				{
					using (PdfDocument document = PdfReader.Open(input, PdfDocumentOpenMode.Import))
					{
						foreach (PdfPage page in document.Pages)
							output.AddPage(page);
					}
				}
				output.Save(outputStream, false);
			}
			return true;
		}

		/// <summary>
		/// Writes the document without the given pages.
		/// </summary>
		public bool Delete(Stream inputStream, int[] numbers, Stream outputStream)
		{
			var removed = new HashSet<int>(numbers);
			using (PdfDocument document = PdfReader.Open(inputStream, PdfDocumentOpenMode.Import))
			using (var output = new PdfDocument())
			{
				for (int i = 0; i < document.PageCount; i++)
				{
					if (!removed.Contains(i + 1))
						output.AddPage(document.Pages[i]);
				}
				output.Save(outputStream, false);
			}
			return true;
		}

		/// <summary>
		/// One document per pair of first and last page numbers, such as { 1, 2 } and { 3, 3 }.
		/// </summary>
		public MemoryStream[] SplitToBulks(Stream inputStream, int[][] numberOfPage)
		{
			using (PdfDocument document = PdfReader.Open(inputStream, PdfDocumentOpenMode.Import))
			{
				return numberOfPage.Select(numbers =>
				{
					var stream = new MemoryStream();
					using (var output = new PdfDocument())
					{
						for (int number = numbers[0]; number <= numbers[numbers.Length - 1]; number++)
							output.AddPage(document.Pages[number - 1]);
						output.Save(stream, false);
					}
					stream.Position = 0;
					return stream;
				}).ToArray();
			}
		}
	}
}
