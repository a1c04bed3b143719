// Stand-in for Aspose.Cells (not served): the pictures of worksheet headers and footers. NPOI does not
// write them, so an xlsx file gets them afterwards through DocumentFormat.OpenXml, as the VML drawing
// that the header and footer "&G" codes show.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using X = DocumentFormat.OpenXml.Spreadsheet;
using NPOI.SS.UserModel;

namespace Aspose.Cells
{
	internal class HeaderFooterPictures
	{
		private readonly List<HeaderPicture> pictures = new List<HeaderPicture>();

		internal bool IsEmpty
		{
			get { return pictures.Count == 0; }
		}

		internal void Set(ISheet sheet, bool isFirst, bool isEven, bool isHeader, int section, byte[] data)
		{
			pictures.RemoveAll(p => p.Sheet == sheet && p.ShapeId == ShapeId(isFirst, isEven, isHeader, section));
			pictures.Add(new HeaderPicture { Sheet = sheet, ShapeId = ShapeId(isFirst, isEven, isHeader, section), Data = data });
		}

		private static string ShapeId(bool isFirst, bool isEven, bool isHeader, int section)
		{
			string id = (section == 0 ? "L" : section == 1 ? "C" : "R") + (isHeader ? "H" : "F");
			return id + (isFirst ? "FIRST" : isEven ? "EVEN" : string.Empty);
		}

		/// <summary>
		/// Adds the pictures to the xlsx package in the stream.
		/// </summary>
		internal void WriteTo(Stream package, IWorkbook book)
		{
			using (var document = SpreadsheetDocument.Open(package, true))
			{
				WorkbookPart workbookPart = document.WorkbookPart;
				List<X.Sheet> sheets = workbookPart.Workbook.Sheets.Elements<X.Sheet>().ToList();
				int shapeNumber = 1025;
				foreach (var group in pictures.GroupBy(p => book.GetSheetIndex(p.Sheet)).Where(g => g.Key >= 0))
				{
					var worksheetPart = (WorksheetPart)workbookPart.GetPartById(sheets[group.Key].Id);
					var drawingPart = worksheetPart.AddNewPart<VmlDrawingPart>();
					var shapes = new StringBuilder();
					foreach (var picture in group)
					{
						ImagePart imagePart = drawingPart.AddImagePart(ImageType(picture.Data));
						using (var data = new MemoryStream(picture.Data))
							imagePart.FeedData(data);
						int width, height;
						ImageSize(picture.Data, out width, out height);
						shapes.AppendFormat("<v:shape id=\"{0}\" o:spid=\"_x0000_s{1}\" type=\"#_x0000_t75\" style=\"position:absolute;margin-left:0;margin-top:0;width:{2}pt;height:{3}pt;z-index:{4}\">"
							+ "<v:imagedata o:relid=\"{5}\" o:title=\"\"/><o:lock v:ext=\"edit\" rotation=\"t\"/></v:shape>",
							picture.ShapeId, shapeNumber++, width * 0.75, height * 0.75, shapeNumber - 1025, drawingPart.GetIdOfPart(imagePart));
					}
					string vml = "<xml xmlns:v=\"urn:schemas-microsoft-com:vml\" xmlns:o=\"urn:schemas-microsoft-com:office:office\" xmlns:x=\"urn:schemas-microsoft-com:office:excel\">"
						+ "<o:shapelayout v:ext=\"edit\"><o:idmap v:ext=\"edit\" data=\"" + (group.Key + 1) + "\"/></o:shapelayout>"
						+ "<v:shapetype id=\"_x0000_t75\" coordsize=\"21600,21600\" o:spt=\"75\" o:preferrelative=\"t\" path=\"m@4@5l@4@11@9@11@9@5xe\" filled=\"f\" stroked=\"f\">"
						+ "<v:stroke joinstyle=\"miter\"/><v:formulas><v:f eqn=\"if lineDrawn pixelLineWidth 0\"/><v:f eqn=\"sum @0 1 0\"/><v:f eqn=\"sum 0 0 @1\"/>"
						+ "<v:f eqn=\"prod @2 1 2\"/><v:f eqn=\"prod @3 21600 pixelWidth\"/><v:f eqn=\"prod @3 21600 pixelHeight\"/><v:f eqn=\"sum @0 0 1\"/>"
						+ "<v:f eqn=\"prod @6 1 2\"/><v:f eqn=\"prod @7 21600 pixelWidth\"/><v:f eqn=\"sum @8 21600 0\"/><v:f eqn=\"prod @7 21600 pixelHeight\"/>"
						+ "<v:f eqn=\"sum @10 21600 0\"/></v:formulas><v:path o:extrusionok=\"f\" gradientshapeok=\"t\" o:connecttype=\"rect\"/>"
						+ "<o:lock v:ext=\"edit\" aspectratio=\"t\"/></v:shapetype>" + shapes + "</xml>";
					using (var data = new MemoryStream(Encoding.UTF8.GetBytes(vml)))
						drawingPart.FeedData(data);

					X.Worksheet worksheet = worksheetPart.Worksheet;
					worksheet.RemoveAllChildren<X.LegacyDrawingHeaderFooter>();
					var legacyDrawing = new X.LegacyDrawingHeaderFooter { Id = worksheetPart.GetIdOfPart(drawingPart) };
					// The schema orders these last elements of a worksheet; the drawing goes before them.
					var next = worksheet.ChildElements.FirstOrDefault(e => e is X.Picture || e is X.OleObjects || e is X.Controls || e is X.WebPublishItems || e is X.TableParts || e is X.WorksheetExtensionList);
					if (next != null)
						worksheet.InsertBefore(legacyDrawing, next);
					else
						worksheet.Append(legacyDrawing);
					worksheet.Save();
				}
			}
		}

		private static PartTypeInfo ImageType(byte[] data)
		{
			if (data.Length > 3 && data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
				return ImagePartType.Png;
			if (data.Length > 2 && data[0] == 0x47 && data[1] == 0x49 && data[2] == 0x46)
				return ImagePartType.Gif;
			if (data.Length > 1 && data[0] == 0x42 && data[1] == 0x4D)
				return ImagePartType.Bmp;
			return ImagePartType.Jpeg;
		}

		/// <summary>
		/// The pixel size from the image's header (PNG, GIF, BMP, JPEG); 96 by 96 when it cannot be read.
		/// </summary>
		private static void ImageSize(byte[] data, out int width, out int height)
		{
			width = 96;
			height = 96;
			if (data.Length > 24 && data[0] == 0x89 && data[1] == 0x50)
			{
				width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			}
			else if (data.Length > 10 && data[0] == 0x47 && data[1] == 0x49)
			{
				width = data[6] | (data[7] << 8);
				height = data[8] | (data[9] << 8);
			}
			else if (data.Length > 26 && data[0] == 0x42 && data[1] == 0x4D)
			{
				width = BitConverter.ToInt32(data, 18);
				height = Math.Abs(BitConverter.ToInt32(data, 22));
			}
			else if (data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < data.Length && data[i] == 0xFF)
				{
					byte marker = data[i + 1];
					int length = (data[i + 2] << 8) | data[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						height = (data[i + 5] << 8) | data[i + 6];
						width = (data[i + 7] << 8) | data[i + 8];
						break;
					}
					i += 2 + length;
				}
			}
		}

		private class HeaderPicture
		{
			public ISheet Sheet;
			public string ShapeId;
			public byte[] Data;
		}
	}
}
