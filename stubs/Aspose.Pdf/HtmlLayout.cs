// Stand-in for Aspose.Pdf (not served): lays out the HTML fragments and images of the pages when the
// document is saved: paragraphs, headings, list items and table rows as blocks, bold, italic, underlined
// and coloured text as runs, words wrapped to the page's margins and run on over new pages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Aspose.Pdf
{
	/// <summary>
	/// LayOut handles each page separately, after applying the page size. It parses each
	/// HtmlFragment, and Walk flattens the HTML into blocks of runs that inherit style from their
	/// parents. Inline elements recurse into the current block, and a td or th cell adds four
	/// spaces after its content. Block elements close the current block; lists and blockquotes
	/// indent it by 18 points, and headings leave 8 points below. Style sets tag defaults first,
	/// then applies inline CSS, with px multiplied by 0.75. Render draws in Arial and wraps at
	/// spaces, with line height 1.25 times the block's largest run. It inserts continuation pages
	/// after the current one and scales images down to the text width. The paragraphs are cleared
	/// once drawn.
	/// </summary>
	internal static class HtmlLayout
	{
		private const double BaseSize = 11;

		private class Run
		{
			public string Text;
			public bool Bold, Italic, Underline, Break;
			public double Size = BaseSize;
			public XColor Color = XColors.Black;

			public Run With(Action<Run> change)
			{
				var copy = (Run)MemberwiseClone();
				copy.Text = null;
				copy.Break = false;
				change(copy);
				return copy;
			}
		}

		private class Block
		{
			public readonly List<Run> Runs = new List<Run>();
			public double SpaceAfter = 4;
			public double Indent;
			public string Bullet;
			public Image Image;
		}

		internal static void LayOut(Document document)
		{
			foreach (Page page in document.Pages.ToList())
			{
				if (page.PageInfo.Width > 0 && page.PageInfo.Height > 0)
					page.SetPageSize(page.PageInfo.Width, page.PageInfo.Height);
				if (page.Paragraphs.Count == 0)
					continue;
				SystemFontResolver.Register();
				var blocks = new List<Block>();
				foreach (BaseParagraph paragraph in page.Paragraphs)
				{
					if (paragraph is Image image)
					{
						blocks.Add(new Block { Image = image });
						continue;
					}
					var html = new HtmlDocument();
					html.LoadHtml(((HtmlFragment)paragraph).Text ?? string.Empty);
					var current = new Block();
					Walk(html.DocumentNode, new Run(), blocks, ref current, 0);
					Close(blocks, ref current);
				}
				page.Paragraphs.Clear();
				Render(document, page, blocks);
			}
		}

		private static void Walk(HtmlNode node, Run style, List<Block> blocks, ref Block current, double indent)
		{
			foreach (HtmlNode child in node.ChildNodes)
			{
				if (child.NodeType == HtmlNodeType.Text)
				{
					string text = Regex.Replace(WebUtility.HtmlDecode(child.InnerText), @"\s+", " ");
					if (text.Length > 0)
					{
						Run run = style.With(r => { });
						run.Text = text;
						current.Runs.Add(run);
					}
					continue;
				}
				if (child.NodeType != HtmlNodeType.Element)
					continue;
				string name = child.Name.ToLowerInvariant();
				if (name == "script" || name == "style" || name == "head" || name == "title")
					continue;
				if (name == "br")
				{
					current.Runs.Add(new Run { Break = true, Size = style.Size });
					continue;
				}
				Run childStyle = Style(child, name, style);
				bool block = Regex.IsMatch(name, "^(p|div|h[1-6]|li|tr|table|ul|ol|blockquote|pre|section|article|header|footer|body|html)$");
				if (!block)
				{
					Walk(child, childStyle, blocks, ref current, indent);
					if (name == "td" || name == "th")
						current.Runs.Add(style.With(r => r.Text = "    "));
					continue;
				}
				Close(blocks, ref current);
				double childIndent = indent + (name == "ul" || name == "ol" || name == "blockquote" ? 18 : 0);
				current.Indent = childIndent;
				if (name == "li")
					current.Bullet = child.ParentNode?.Name.ToLowerInvariant() == "ol" ? (child.ParentNode.Elements("li").ToList().IndexOf(child) + 1) + "." : "\u2022";
				Walk(child, childStyle, blocks, ref current, childIndent);
				if (name.StartsWith("h") && name.Length == 2)
					current.SpaceAfter = 8;
				Close(blocks, ref current);
				current.Indent = indent;
			}
		}

		private static Run Style(HtmlNode node, string name, Run style)
		{
			Run run = style.With(r => { });
			switch (name)
			{
				case "b":
				case "strong":
				case "th":
					run.Bold = true;
					break;
				case "i":
				case "em":
					run.Italic = true;
					break;
				case "u":
					run.Underline = true;
					break;
				case "h1": run.Size = 22; run.Bold = true; break;
				case "h2": run.Size = 18; run.Bold = true; break;
				case "h3": run.Size = 15; run.Bold = true; break;
				case "h4": run.Size = 13; run.Bold = true; break;
				case "h5":
				case "h6":
					run.Size = BaseSize; run.Bold = true; break;
			}
			string css = node.GetAttributeValue("style", string.Empty);
			if (Regex.IsMatch(css, @"font-weight\s*:\s*(bold|[6-9]00)", RegexOptions.IgnoreCase))
				run.Bold = true;
			if (Regex.IsMatch(css, @"font-style\s*:\s*italic", RegexOptions.IgnoreCase))
				run.Italic = true;
			if (Regex.IsMatch(css, @"text-decoration\s*:\s*underline", RegexOptions.IgnoreCase))
				run.Underline = true;
			Match size = Regex.Match(css, @"font-size\s*:\s*([\d.]+)\s*(pt|px)", RegexOptions.IgnoreCase);
			if (size.Success)
				run.Size = double.Parse(size.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) * (size.Groups[2].Value.ToLowerInvariant() == "px" ? 0.75 : 1);
			Match color = Regex.Match(css, @"(?<![-\w])color\s*:\s*(#[0-9a-f]{3,6}|[a-z]+)", RegexOptions.IgnoreCase);
			string colorText = color.Success ? color.Groups[1].Value : node.GetAttributeValue("color", null);
			if (colorText != null)
			{
				try
				{
					System.Drawing.Color parsed = System.Drawing.ColorTranslator.FromHtml(colorText);
					run.Color = XColor.FromArgb(parsed.R, parsed.G, parsed.B);
				}
				catch (Exception)
				{
				}
			}
			return run;
		}

		private static void Close(List<Block> blocks, ref Block current)
		{
			if (current.Runs.Any(r => r.Break || !string.IsNullOrWhiteSpace(r.Text)))
				blocks.Add(current);
			current = new Block { Indent = current.Indent };
		}

		private static void Render(Document document, Page page, List<Block> blocks)
		{
			MarginInfo margin = page.PageInfo.Margin;
			PdfPage pdfPage = page.PdfPage;
			XGraphics graphics = XGraphics.FromPdfPage(pdfPage, XGraphicsPdfPageOptions.Append);
			double y = margin.Top;
			double bottom = pdfPage.Height.Point - margin.Bottom;
			Action newPage = () =>
			{
				graphics.Dispose();
				int index = document.IndexOf(pdfPage) + 1;
				Page next = document.Pages.Insert(index);
				next.SetPageSize(pdfPage.Width.Point, pdfPage.Height.Point);
				next.PageInfo.Margin = margin;
				pdfPage = next.PdfPage;
				graphics = XGraphics.FromPdfPage(pdfPage, XGraphicsPdfPageOptions.Append);
				y = margin.Top;
			};
			foreach (Block block in blocks)
			{
				if (block.Image != null)
				{
					block.Image.ImageStream.Position = 0;
					XImage picture = XImage.FromStream(block.Image.ImageStream);
					double available = pdfPage.Width.Point - margin.Left - margin.Right;
					double scale = Math.Min(1, available / picture.PointWidth);
					double pictureHeight = picture.PointHeight * scale;
					if (y + pictureHeight > bottom && y > margin.Top)
						newPage();
					graphics.DrawImage(picture, margin.Left, y, picture.PointWidth * scale, pictureHeight);
					y += pictureHeight;
					continue;
				}
				double left = margin.Left + block.Indent;
				double right = pdfPage.Width.Point - margin.Right;
				double x = left;
				double lineHeight = block.Runs.Max(r => r.Size) * 1.25;
				if (y + lineHeight > bottom)
					newPage();
				if (block.Bullet != null)
				{
					var bulletFont = new XFont("Arial", BaseSize);
					graphics.DrawString(block.Bullet, bulletFont, XBrushes.Black, left - 12, y, XStringFormats.TopLeft);
				}
				bool lineStart = true;
				foreach (Run run in block.Runs)
				{
					if (run.Break)
					{
						x = left;
						y += lineHeight;
						lineStart = true;
						if (y + lineHeight > bottom)
							newPage();
						continue;
					}
					var style = XFontStyleEx.Regular;
					if (run.Bold) style |= XFontStyleEx.Bold;
					if (run.Italic) style |= XFontStyleEx.Italic;
					if (run.Underline) style |= XFontStyleEx.Underline;
					var font = new XFont("Arial", run.Size, style);
					var brush = new XSolidBrush(run.Color);
					foreach (string word in Regex.Split(run.Text, @"(?<= )"))
					{
						string text = lineStart ? word.TrimStart() : word;
						if (text.Length == 0)
							continue;
						double width = graphics.MeasureString(text, font).Width;
						if (x + width > right && !lineStart)
						{
							x = left;
							y += lineHeight;
							text = text.TrimStart();
							width = graphics.MeasureString(text, font).Width;
							if (y + lineHeight > bottom)
								newPage();
						}
						graphics.DrawString(text, font, brush, x, y, XStringFormats.TopLeft);
						x += width;
						lineStart = false;
					}
				}
				y += lineHeight + block.SpaceAfter;
			}
			graphics.Dispose();
		}
	}
}
