using System.IO;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace CyroTec.HtmlToOpenXml
{
	/// <summary>
	/// Turns HTML into a Word (.docx) document.
	/// </summary>
	public static class Converter
	{
		private const string HTML_CHUNK_ID = "htmlChunk";

		/// <summary>
		/// The HTML is stored in the document as an alternative format chunk, which Word converts
		/// into document content when the file is opened.
		/// </summary>
		public static byte[] ConvertHTMLToWordDocx(string html)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (WordprocessingDocument document = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
				{
					MainDocumentPart mainPart = document.AddMainDocumentPart();
					mainPart.Document = new Document(new Body());

					AlternativeFormatImportPart chunk = mainPart.AddAlternativeFormatImportPart(AlternativeFormatImportPartType.Html, HTML_CHUNK_ID);
					using (Stream chunkStream = chunk.GetStream(FileMode.Create, FileAccess.Write))
					using (StreamWriter writer = new StreamWriter(chunkStream, new UTF8Encoding(true)))
					{
						writer.Write(html ?? string.Empty);
					}

					mainPart.Document.Body.Append(new AltChunk() { Id = HTML_CHUNK_ID });
					mainPart.Document.Save();
				}

				return stream.ToArray();
			}
		}
	}
}
