// Stand-in for Aspose.Pdf (not served): saves a PDF as HTML: each page a box of the page's size with the page,
// rendered by PDFtoImage, as its PNG background, and the page's words, read by PdfPig, placed over it as
// transparent selectable text. With EmbedAllIntoHtml the pictures are data URIs in the file; else PNG files
// beside it.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using PDFtoImage;

namespace Aspose.Pdf
{
	internal static class HtmlWriter
	{
		private const int Dpi = 150;

		public static void Write(byte[] pdfBytes, string fileName, HtmlSaveOptions options)
		{
			string folder = Path.GetDirectoryName(Path.GetFullPath(fileName));
			string baseName = Path.GetFileNameWithoutExtension(fileName);
			bool embed = options.PartsEmbeddingMode == HtmlSaveOptions.PartsEmbeddingModes.EmbedAllIntoHtml;

			StringBuilder html = new StringBuilder();
			html.Append("<!DOCTYPE html>\n<html>\n<head>\n<meta charset=\"utf-8\" />\n<style type=\"text/css\">\n")
				.Append(".page { position: relative; margin: 0 auto 10px auto; background-size: 100% 100%; }\n")
				.Append(".page span { position: absolute; color: transparent; white-space: pre; line-height: 1; }\n")
				.Append("</style>\n</head>\n<body>\n");

			using (var pdf = UglyToad.PdfPig.PdfDocument.Open(pdfBytes))
			{
				for (int number = 1; number <= pdf.NumberOfPages; number++)
				{
					var page = pdf.GetPage(number);
					double width = page.Width, height = page.Height;

					byte[] png;
					using (MemoryStream image = new MemoryStream())
					{
						Conversion.SavePng(image, pdfBytes, number - 1, null, new RenderOptions(Dpi: Dpi));
						png = image.ToArray();
					}
					string source;
					if (embed)
					{
						source = "data:image/png;base64," + Convert.ToBase64String(png);
					}
					else
					{
						source = baseName + "_page" + number + ".png";
						File.WriteAllBytes(Path.Combine(folder, source), png);
					}

					html.Append("<div class=\"page\" style=\"width: ").Append(Points(width)).Append("; height: ").Append(Points(height))
						.Append("; background-image: url('").Append(WebUtility.HtmlEncode(source)).Append("');\">\n");
					foreach (var word in page.GetWords())
					{
						var box = word.BoundingBox;
						html.Append("<span style=\"left: ").Append(Points(box.Left)).Append("; top: ").Append(Points(height - box.Top))
							.Append("; font-size: ").Append(Points(Math.Max(box.Height, 1))).Append(";\">")
							.Append(WebUtility.HtmlEncode(word.Text)).Append("</span>\n");
					}
					html.Append("</div>\n");
				}
			}

			html.Append("</body>\n</html>\n");
			File.WriteAllText(fileName, html.ToString(), new UTF8Encoding(false));
		}

		private static string Points(double value)
		{
			return value.ToString("0.##", CultureInfo.InvariantCulture) + "pt";
		}
	}
}
