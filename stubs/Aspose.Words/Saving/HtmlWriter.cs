// Stand-in for Aspose.Words (not served): writes the body of a document as HTML: paragraphs (headings by style),
// runs (bold, italic, underline, colour, size), line breaks, tables and pictures (into the images folder).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words.Saving
{
	/// <summary>
	/// Renders the document body to one HTML file, walking paragraphs, tables and block content
	/// controls recursively and writing each run with inline CSS. Pictures become numbered files or
	/// data URIs. Unlike Aspose.Words, lists get no labels, and hyperlinks are not written as
	/// anchors: their runs come out as plain text.
	/// </summary>
	internal class HtmlWriter
	{
		/// <summary>
		/// Written as is for every document, where Aspose.Words builds its CSS from the document's
		/// own styles.
		/// </summary>
		private const string Css = "body { font-family: Calibri, Arial, sans-serif; font-size: 11pt; }\ntable { border-collapse: collapse; }\ntd { border: 1px solid #808080; padding: 2pt 4pt; vertical-align: top; }\np { margin: 0 0 8pt 0; }\n";

		private readonly MainDocumentPart main;
		private readonly HtmlSaveOptions options;
		private readonly string outputFolder;
		private readonly string baseName;
		private int imageCount;

		public HtmlWriter(MainDocumentPart main, HtmlSaveOptions options, string fileName)
		{
			this.main = main;
			this.options = options;
			outputFolder = Path.GetDirectoryName(Path.GetFullPath(fileName));
			baseName = Path.GetFileNameWithoutExtension(fileName);
		}

		public void Write(string fileName)
		{
			StringBuilder html = new StringBuilder();
			html.Append("<!DOCTYPE html>\n<html>\n<head>\n<meta charset=\"utf-8\" />\n");
			if (options.CssStyleSheetType == CssStyleSheetType.External)
			{
				string cssName = string.IsNullOrEmpty(options.CssStyleSheetFileName) ? baseName + ".css" : options.CssStyleSheetFileName;
				string cssPath = Path.Combine(outputFolder, cssName);
				Directory.CreateDirectory(Path.GetDirectoryName(cssPath));
				File.WriteAllText(cssPath, Css);
				html.Append("<link href=\"").Append(Attribute(cssName.Replace('\\', '/'))).Append("\" type=\"text/css\" rel=\"stylesheet\" />\n");
			}
			else
				html.Append("<style type=\"text/css\">\n").Append(Css).Append("</style>\n");
			html.Append("</head>\n<body>\n");
			W.Body body = main.Document?.Body;
			if (body != null)
				foreach (OpenXmlElement block in body.ChildElements)
					Block(block, html);
			html.Append("</body>\n</html>\n");
			File.WriteAllText(fileName, html.ToString(), new UTF8Encoding(false));
		}

		private void Block(OpenXmlElement block, StringBuilder html)
		{
			if (block is W.Paragraph paragraph)
				Paragraph(paragraph, html);
			else if (block is W.Table table)
			{
				html.Append("<table>\n");
				foreach (W.TableRow row in table.Elements<W.TableRow>())
				{
					html.Append("<tr>");
					foreach (W.TableCell cell in row.Elements<W.TableCell>())
					{
						int span = cell.TableCellProperties?.GridSpan?.Val?.Value ?? 1;
						html.Append(span > 1 ? "<td colspan=\"" + span + "\">" : "<td>");
						foreach (OpenXmlElement inner in cell.ChildElements)
							Block(inner, html);
						html.Append("</td>");
					}
					html.Append("</tr>\n");
				}
				html.Append("</table>\n");
			}
			else if (block is W.SdtBlock sdt && sdt.SdtContentBlock != null)
				foreach (OpenXmlElement inner in sdt.SdtContentBlock.ChildElements)
					Block(inner, html);
		}

		private void Paragraph(W.Paragraph paragraph, StringBuilder html)
		{
			string style = paragraph.ParagraphProperties?.ParagraphStyleId?.Val?.Value ?? "";
			// Headings are chosen by style id alone, Heading1 to Heading6 and Title. A heading
			// style with any other id, such as a localized one, stays a p, where Aspose.Words goes
			// by the built-in style.
			string tag = style.StartsWith("Heading") && style.Length == 8 && char.IsDigit(style[7]) && style[7] >= '1' && style[7] <= '6' ? "h" + style[7] : style == "Title" ? "h1" : "p";
			W.JustificationValues? justification = paragraph.ParagraphProperties?.Justification?.Val?.Value;
			string align = justification == W.JustificationValues.Center ? "center" : justification == W.JustificationValues.Right ? "right" : justification == W.JustificationValues.Both ? "justify" : null;
			html.Append('<').Append(tag).Append(align == null ? "" : " style=\"text-align:" + align + "\"").Append('>');
			int length = html.Length;
			foreach (W.Run run in paragraph.Descendants<W.Run>().Where(entry => entry.Ancestors<W.Paragraph>().First() == paragraph))
				Run(run, html);
			if (html.Length == length)
				html.Append("&#xa0;");
			html.Append("</").Append(tag).Append(">\n");
		}

		private void Run(W.Run run, StringBuilder html)
		{
			// The shown result of a field is written; its code is not.
			W.RunProperties properties = run.RunProperties;
			List<string> styles = new List<string>();
			if (properties?.Bold != null && (properties.Bold.Val == null || properties.Bold.Val.Value))
				styles.Add("font-weight:bold");
			if (properties?.Italic != null && (properties.Italic.Val == null || properties.Italic.Val.Value))
				styles.Add("font-style:italic");
			if (properties?.Underline?.Val != null && properties.Underline.Val.Value != W.UnderlineValues.None)
				styles.Add("text-decoration:underline");
			string color = properties?.Color?.Val?.Value;
			if (color != null && color.Length == 6)
				styles.Add("color:#" + color);
			string size = properties?.FontSize?.Val?.Value;
			if (int.TryParse(size, out int halfPoints))
				styles.Add("font-size:" + (halfPoints / 2.0).ToString(System.Globalization.CultureInfo.InvariantCulture) + "pt");
			StringBuilder content = new StringBuilder();
			foreach (OpenXmlElement element in run.ChildElements)
			{
				if (element is W.Text text)
					content.Append(WebUtility.HtmlEncode(text.Text));
				else if (element is W.TabChar)
					content.Append("&#x9;");
				else if (element is W.Break || element is W.CarriageReturn)
					content.Append("<br />");
				else if (element is W.Drawing drawing)
					Picture(drawing, content);
			}
			if (content.Length == 0)
				return;
			if (styles.Count == 0)
				html.Append(content);
			else
				html.Append("<span style=\"").Append(string.Join("; ", styles)).Append("\">").Append(content).Append("</span>");
		}

		// The picture is written to the images folder under the document's name and linked by the folder's alias.
		// When the options embed images, it is written into the HTML as a data URI instead.
		private void Picture(W.Drawing drawing, StringBuilder html)
		{
			OpenXmlElement blip = drawing.Descendants().FirstOrDefault(entry => entry.LocalName == "blip");
			string id = blip?.GetAttributes().FirstOrDefault(entry => entry.LocalName == "embed").Value;
			if (string.IsNullOrEmpty(id) || !(main.GetPartById(id) is ImagePart image))
				return;
			string extension = Path.GetExtension(image.Uri.OriginalString);
			DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent extent = drawing.Descendants<DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent>().FirstOrDefault();
			string size = extent?.Cx != null && extent.Cy != null ? " width=\"" + (extent.Cx.Value / 9525) + "\" height=\"" + (extent.Cy.Value / 9525) + "\"" : "";
			if (options.EmbedImages)
			{
				using (Stream input = image.GetStream())
				using (MemoryStream bytes = new MemoryStream())
				{
					input.CopyTo(bytes);
					html.Append("<img src=\"data:").Append(image.ContentType).Append(";base64,").Append(System.Convert.ToBase64String(bytes.ToArray())).Append('"').Append(size).Append(" alt=\"\" />");
				}
				return;
			}
			string name = baseName + "." + (++imageCount).ToString("000") + extension;
			string folder = string.IsNullOrEmpty(options.ImagesFolder) ? outputFolder : options.ImagesFolder;
			Directory.CreateDirectory(folder);
			using (Stream input = image.GetStream())
			using (FileStream output = File.Create(Path.Combine(folder, name)))
				input.CopyTo(output);
			string alias = options.ImagesFolderAlias ?? (string.IsNullOrEmpty(options.ImagesFolder) ? "" : Path.GetFileName(options.ImagesFolder));
			string source = string.IsNullOrEmpty(alias) || alias == "." ? name : alias.TrimEnd('/', '\\') + "/" + name;
			html.Append("<img src=\"").Append(Attribute(source)).Append('"').Append(size).Append(" alt=\"\" />");
		}

		private static string Attribute(string value)
		{
			return WebUtility.HtmlEncode(value);
		}
	}
}
