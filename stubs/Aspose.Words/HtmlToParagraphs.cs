// Stand-in for Aspose.Words (not served): turns inserted HTML into Word paragraphs: blocks, line breaks, bold,
// italic, underline, size, colour, alignment, and the fields written as -aw-field-* spans.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using HtmlAgilityPack;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
	internal static class HtmlToParagraphs
	{
		private static readonly HashSet<string> Blocks = new HashSet<string> { "p", "div", "h1", "h2", "h3", "h4", "h5", "h6", "li", "tr", "blockquote", "pre" };

		private class Format
		{
			public bool Bold;
			public bool Italic;
			public bool Underline;
			public string Color;
			public int HalfPoints;

			public Format Copy()
			{
				return (Format)MemberwiseClone();
			}
		}

		public static List<W.Paragraph> Convert(string html)
		{
			HtmlDocument document = new HtmlDocument();
			document.LoadHtml(html ?? "");
			List<W.Paragraph> paragraphs = new List<W.Paragraph>();
			W.Paragraph current = null;
			Walk(document.DocumentNode, new Format(), paragraphs, ref current);
			return paragraphs;
		}

		private static W.Paragraph Open(List<W.Paragraph> paragraphs, ref W.Paragraph current)
		{
			if (current == null)
			{
				current = new W.Paragraph();
				paragraphs.Add(current);
			}
			return current;
		}

		private static void Walk(HtmlNode node, Format format, List<W.Paragraph> paragraphs, ref W.Paragraph current)
		{
			foreach (HtmlNode child in node.ChildNodes)
			{
				if (child.NodeType == HtmlNodeType.Text)
				{
					string text = HtmlEntity.DeEntitize(child.InnerText);
					text = Regex.Replace(text, @"[\r\n\t ]+", " ");
					if (text.Length == 0 || (text == " " && current == null))
						continue;
					Open(paragraphs, ref current).AppendChild(Run(format, new W.Text(text) { Space = SpaceProcessingModeValues.Preserve }));
					continue;
				}
				if (child.NodeType != HtmlNodeType.Element)
					continue;
				string name = child.Name.ToLowerInvariant();
				string style = child.GetAttributeValue("style", "");
				if (name == "br")
				{
					Open(paragraphs, ref current).AppendChild(Run(format, new W.Break()));
					continue;
				}
				if (name == "script" || name == "style" || name == "head")
					continue;
				if (style.Contains("-aw-field-"))
				{
					Field(style, format, Open(paragraphs, ref current));
					if (!style.Contains("-aw-field-code"))
						Walk(child, format, paragraphs, ref current);
					continue;
				}
				Format inner = format.Copy();
				if (name == "b" || name == "strong" || Style(style, "font-weight") == "bold" || Style(style, "font-weight") == "700")
					inner.Bold = true;
				if (name == "i" || name == "em" || Style(style, "font-style") == "italic")
					inner.Italic = true;
				if (name == "u" || (Style(style, "text-decoration") ?? "").Contains("underline"))
					inner.Underline = true;
				string color = Style(style, "color") ?? child.GetAttributeValue("color", null);
				if (color != null && Regex.IsMatch(color, "^#[0-9a-fA-F]{6}$"))
					inner.Color = color.Substring(1).ToUpperInvariant();
				Match size = Regex.Match(Style(style, "font-size") ?? "", @"^([\d.]+)(pt|px)$");
				if (size.Success)
				{
					double points = double.Parse(size.Groups[1].Value, CultureInfo.InvariantCulture) * (size.Groups[2].Value == "px" ? 0.75 : 1);
					inner.HalfPoints = (int)System.Math.Round(points * 2);
				}
				if (Blocks.Contains(name))
				{
					current = null;
					W.Paragraph block = Open(paragraphs, ref current);
					string align = Style(style, "text-align") ?? child.GetAttributeValue("align", null);
					if (align == "center" || align == "right" || align == "justify")
						block.AppendChild(new W.ParagraphProperties(new W.Justification { Val = align == "center" ? W.JustificationValues.Center : align == "right" ? W.JustificationValues.Right : W.JustificationValues.Both }));
					Walk(child, inner, paragraphs, ref current);
					current = null;
					continue;
				}
				Walk(child, inner, paragraphs, ref current);
			}
		}

		// The pieces of a complex field: its start, its code, the separator before its shown result, its end.
		private static void Field(string style, Format format, W.Paragraph paragraph)
		{
			if (style.Contains("-aw-field-start"))
				paragraph.AppendChild(Run(format, new W.FieldChar { FieldCharType = W.FieldCharValues.Begin }));
			Match code = Regex.Match(style, @"-aw-field-code:\s*'([^']*)'");
			if (code.Success)
				paragraph.AppendChild(Run(format, new W.FieldCode(code.Groups[1].Value) { Space = SpaceProcessingModeValues.Preserve }));
			if (style.Contains("-aw-field-separator"))
				paragraph.AppendChild(Run(format, new W.FieldChar { FieldCharType = W.FieldCharValues.Separate }));
			if (style.Contains("-aw-field-end"))
				paragraph.AppendChild(Run(format, new W.FieldChar { FieldCharType = W.FieldCharValues.End }));
		}

		private static W.Run Run(Format format, OpenXmlElement content)
		{
			W.Run run = new W.Run();
			W.RunProperties properties = new W.RunProperties();
			if (format.Bold)
				properties.AppendChild(new W.Bold());
			if (format.Italic)
				properties.AppendChild(new W.Italic());
			if (format.Color != null)
				properties.AppendChild(new W.Color { Val = format.Color });
			if (format.HalfPoints > 0)
				properties.AppendChild(new W.FontSize { Val = format.HalfPoints.ToString(CultureInfo.InvariantCulture) });
			if (format.Underline)
				properties.AppendChild(new W.Underline { Val = W.UnderlineValues.Single });
			if (properties.HasChildren)
				run.AppendChild(properties);
			run.AppendChild(content);
			return run;
		}

		private static string Style(string style, string property)
		{
			Match match = Regex.Match(style, @"(?:^|;)\s*" + Regex.Escape(property) + @"\s*:\s*([^;]+)", RegexOptions.IgnoreCase);
			return match.Success ? match.Groups[1].Value.Trim().Trim('\'', '"').ToLowerInvariant() : null;
		}
	}
}
