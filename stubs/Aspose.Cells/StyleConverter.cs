// Stand-in for Aspose.Cells (not served): turns a Style into an NPOI cell style and back.
using System.Drawing;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NpoiHorizontalAlignment = NPOI.SS.UserModel.HorizontalAlignment;
using NpoiUnderline = NPOI.SS.UserModel.FontUnderlineType;

namespace Aspose.Cells
{
	/// <summary>
	/// Converts between Style and NPOI cell styles. Key joins every font, fill, alignment, format
	/// and border field into one string, so equal formatting gives equal keys. ToNpoi makes a new
	/// style and font on every call. On xlsx, colours are set as RGB; on xls they become the
	/// nearest entry of the workbook's palette. FromNpoi reads a style back. It leaves a null style
	/// at the defaults and turns the "General" format into null. Font size is cut to whole points,
	/// General alignment stays unset, and any border other than none, medium or thick becomes Thin.
	/// </summary>
	internal static class StyleConverter
	{
		private static readonly BorderType[] sides = { BorderType.TopBorder, BorderType.BottomBorder, BorderType.LeftBorder, BorderType.RightBorder };

		internal static string Key(Style style)
		{
			string key = string.Join("|", style.Font.Name, style.Font.IsBold, style.Font.IsItalic, style.Font.Underline, style.Font.Size, style.Font.Color.ToArgb(),
				style.Pattern, style.ForegroundColor.ToArgb(), style.HorizontalAlignment, style.VerticalAlignment, style.IsTextWrapped, style.Custom);
			foreach (var side in sides)
				key += "|" + style.Borders[side].LineStyle + ":" + style.Borders[side].Color.ToArgb();
			return key;
		}

		internal static ICellStyle ToNpoi(IWorkbook book, Style style)
		{
			ICellStyle cellStyle = book.CreateCellStyle();
			IFont font = book.CreateFont();
			if (!string.IsNullOrEmpty(style.Font.Name))
				font.FontName = style.Font.Name;
			font.IsBold = style.Font.IsBold;
			font.IsItalic = style.Font.IsItalic;
			font.Underline = style.Font.Underline == FontUnderlineType.Single ? NpoiUnderline.Single : NpoiUnderline.None;
			font.FontHeightInPoints = style.Font.Size;
			if (!style.Font.Color.IsEmpty)
			{
				if (font is XSSFFont xssfFont)
					xssfFont.SetColor(ToXssf(style.Font.Color));
				else
					font.Color = ToIndex(book, style.Font.Color);
			}
			cellStyle.SetFont(font);

			if (!string.IsNullOrEmpty(style.Custom))
				cellStyle.DataFormat = book.CreateDataFormat().GetFormat(style.Custom);
			cellStyle.Alignment = ToNpoi(style.HorizontalAlignment);
			cellStyle.WrapText = style.IsTextWrapped;
			if (style.VerticalAlignment == TextAlignmentType.Top)
				cellStyle.VerticalAlignment = VerticalAlignment.Top;
			else if (style.VerticalAlignment == TextAlignmentType.Center)
				cellStyle.VerticalAlignment = VerticalAlignment.Center;
			else if (style.VerticalAlignment == TextAlignmentType.Justify)
				cellStyle.VerticalAlignment = VerticalAlignment.Justify;

			if (style.Pattern == BackgroundType.Solid)
			{
				cellStyle.FillPattern = FillPattern.SolidForeground;
				if (cellStyle is XSSFCellStyle xssfStyle)
					xssfStyle.SetFillForegroundColor(ToXssf(style.ForegroundColor));
				else
					cellStyle.FillForegroundColor = ToIndex(book, style.ForegroundColor);
			}

			foreach (var side in sides)
			{
				Border border = style.Borders[side];
				if (border.LineStyle == CellBorderType.None)
					continue;
				BorderStyle line = ToNpoi(border.LineStyle);
				var xssf = cellStyle as XSSFCellStyle;
				short index = xssf == null ? ToIndex(book, border.Color) : (short)0;
				switch (side)
				{
					case BorderType.TopBorder:
						cellStyle.BorderTop = line;
						if (xssf != null) xssf.SetTopBorderColor(ToXssf(border.Color)); else cellStyle.TopBorderColor = index;
						break;
					case BorderType.BottomBorder:
						cellStyle.BorderBottom = line;
						if (xssf != null) xssf.SetBottomBorderColor(ToXssf(border.Color)); else cellStyle.BottomBorderColor = index;
						break;
					case BorderType.LeftBorder:
						cellStyle.BorderLeft = line;
						if (xssf != null) xssf.SetLeftBorderColor(ToXssf(border.Color)); else cellStyle.LeftBorderColor = index;
						break;
					case BorderType.RightBorder:
						cellStyle.BorderRight = line;
						if (xssf != null) xssf.SetRightBorderColor(ToXssf(border.Color)); else cellStyle.RightBorderColor = index;
						break;
				}
			}
			return cellStyle;
		}

		internal static Style FromNpoi(IWorkbook book, ICellStyle cellStyle)
		{
			var style = new Style();
			if (cellStyle == null)
				return style;
			IFont font = cellStyle.GetFont(book);
			style.Font.Name = font.FontName;
			style.Font.IsBold = font.IsBold;
			style.Font.IsItalic = font.IsItalic;
			style.Font.Underline = font.Underline == NpoiUnderline.None ? FontUnderlineType.None : FontUnderlineType.Single;
			style.Font.Size = (int)font.FontHeightInPoints;
			if (font is XSSFFont xssfFont)
				style.Font.Color = FromRgb(xssfFont.GetXSSFColor()?.RGB);
			else if (font is HSSFFont hssfFont && book is HSSFWorkbook hssfBook)
				style.Font.Color = FromIndex(hssfBook, font.Color);

			string format = cellStyle.GetDataFormatString();
			style.Custom = format == "General" ? null : format;
			style.IsTextWrapped = cellStyle.WrapText;
			switch (cellStyle.Alignment)
			{
				case NpoiHorizontalAlignment.Left:
					style.HorizontalAlignment = TextAlignmentType.Left;
					break;
				case NpoiHorizontalAlignment.Center:
					style.HorizontalAlignment = TextAlignmentType.Center;
					break;
				case NpoiHorizontalAlignment.Right:
					style.HorizontalAlignment = TextAlignmentType.Right;
					break;
				case NpoiHorizontalAlignment.Justify:
					style.HorizontalAlignment = TextAlignmentType.Justify;
					break;
			}
			switch (cellStyle.VerticalAlignment)
			{
				case VerticalAlignment.Top:
					style.VerticalAlignment = TextAlignmentType.Top;
					break;
				case VerticalAlignment.Center:
					style.VerticalAlignment = TextAlignmentType.Center;
					break;
				case VerticalAlignment.Justify:
					style.VerticalAlignment = TextAlignmentType.Justify;
					break;
				default:
					style.VerticalAlignment = TextAlignmentType.Bottom;
					break;
			}
			if (cellStyle.FillPattern == FillPattern.SolidForeground)
			{
				style.Pattern = BackgroundType.Solid;
				style.ForegroundColor = FromRgb(cellStyle.FillForegroundColorColor?.RGB);
			}

			var xssf = cellStyle as XSSFCellStyle;
			ReadBorder(style, BorderType.TopBorder, cellStyle.BorderTop, xssf != null ? FromRgb(xssf.TopBorderXSSFColor?.RGB) : FromIndex(book as HSSFWorkbook, cellStyle.TopBorderColor));
			ReadBorder(style, BorderType.BottomBorder, cellStyle.BorderBottom, xssf != null ? FromRgb(xssf.BottomBorderXSSFColor?.RGB) : FromIndex(book as HSSFWorkbook, cellStyle.BottomBorderColor));
			ReadBorder(style, BorderType.LeftBorder, cellStyle.BorderLeft, xssf != null ? FromRgb(xssf.LeftBorderXSSFColor?.RGB) : FromIndex(book as HSSFWorkbook, cellStyle.LeftBorderColor));
			ReadBorder(style, BorderType.RightBorder, cellStyle.BorderRight, xssf != null ? FromRgb(xssf.RightBorderXSSFColor?.RGB) : FromIndex(book as HSSFWorkbook, cellStyle.RightBorderColor));
			return style;
		}

		private static void ReadBorder(Style style, BorderType side, BorderStyle line, Color color)
		{
			switch (line)
			{
				case BorderStyle.None:
					style.Borders[side].LineStyle = CellBorderType.None;
					break;
				case BorderStyle.Medium:
					style.Borders[side].LineStyle = CellBorderType.Medium;
					break;
				case BorderStyle.Thick:
					style.Borders[side].LineStyle = CellBorderType.Thick;
					break;
				default:
					style.Borders[side].LineStyle = CellBorderType.Thin;
					break;
			}
			style.Borders[side].Color = color;
		}

		private static BorderStyle ToNpoi(CellBorderType lineStyle)
		{
			switch (lineStyle)
			{
				case CellBorderType.Medium:
					return BorderStyle.Medium;
				case CellBorderType.Thick:
					return BorderStyle.Thick;
				default:
					return BorderStyle.Thin;
			}
		}

		private static NpoiHorizontalAlignment ToNpoi(TextAlignmentType alignment)
		{
			switch (alignment)
			{
				case TextAlignmentType.Left:
					return NpoiHorizontalAlignment.Left;
				case TextAlignmentType.Center:
					return NpoiHorizontalAlignment.Center;
				case TextAlignmentType.Right:
					return NpoiHorizontalAlignment.Right;
				case TextAlignmentType.Justify:
					return NpoiHorizontalAlignment.Justify;
				default:
					return NpoiHorizontalAlignment.General;
			}
		}

		private static XSSFColor ToXssf(Color color)
		{
			return new XSSFColor(new[] { color.R, color.G, color.B });
		}

		private static short ToIndex(IWorkbook book, Color color)
		{
			return ((HSSFWorkbook)book).GetCustomPalette().FindSimilarColor(color.R, color.G, color.B).Indexed;
		}

		private static Color FromRgb(byte[] rgb)
		{
			return rgb == null || rgb.Length < 3 ? Color.Empty : Color.FromArgb(rgb[rgb.Length - 3], rgb[rgb.Length - 2], rgb[rgb.Length - 1]);
		}

		private static Color FromIndex(HSSFWorkbook book, short index)
		{
			var color = book?.GetCustomPalette().GetColor(index);
			if (color == null)
				return Color.Empty;
			byte[] rgb = color.RGB;
			return Color.FromArgb(rgb[0], rgb[1], rgb[2]);
		}
	}
}
