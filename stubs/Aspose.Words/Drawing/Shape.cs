// Stand-in for Aspose.Words (not served): an image shape, written as a DrawingML picture (inline, or anchored
// to the page) in the run that holds it, with the image stored in the part of that run.
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using SkiaSharp;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words.Drawing
{
	public class Shape : Node
	{
		private const long EmuPerPoint = 12700;

		private readonly Document document;
		private W.Run run;
		private OpenXmlPart hostPart;
		private ImagePart imagePart;
		private bool imageChanged;
		private double width;
		private double height;
		private double top;
		private double left;
		private RelativeVerticalPosition relativeVerticalPosition = RelativeVerticalPosition.Paragraph;
		private RelativeHorizontalPosition relativeHorizontalPosition = RelativeHorizontalPosition.Column;
		private VerticalAlignment verticalAlignment = VerticalAlignment.None;
		private HorizontalAlignment horizontalAlignment = HorizontalAlignment.None;
		private WrapType wrapType = WrapType.None;
		private bool behindText;
		private bool aspectRatioLocked = true;

		public Shape(Document doc, ShapeType shapeType)
		{
			document = doc;
			ShapeType = shapeType;
			ImageData = new ImageData(this);
		}

		/// <summary>
		/// The shape type is only stored, and Refresh always writes a picture; Aspose.Words draws
		/// the geometry of the given type, such as a rectangle.
		/// </summary>
		public ShapeType ShapeType { get; private set; }

		public ImageData ImageData { get; private set; }

		public override NodeType NodeType
		{
			get { return NodeType.Shape; }
		}

		internal override OpenXmlElement Element
		{
			get { return run; }
		}

		// In points. While the aspect ratio is locked, setting one side scales the other with it.
		public double Width
		{
			get { return width; }
			set
			{
				if (aspectRatioLocked && width > 0 && height > 0)
					height = height * value / width;
				width = value;
				Refresh();
			}
		}

		public double Height
		{
			get { return height; }
			set
			{
				if (aspectRatioLocked && width > 0 && height > 0)
					width = width * value / height;
				height = value;
				Refresh();
			}
		}

		public bool AspectRatioLocked
		{
			get { return aspectRatioLocked; }
			set { aspectRatioLocked = value; Refresh(); }
		}

		// Distance in points from what the vertical position is relative to, used when not aligned.
		public double Top
		{
			get { return top; }
			set { top = value; Refresh(); }
		}

		public double Left
		{
			get { return left; }
			set { left = value; Refresh(); }
		}

		public RelativeVerticalPosition RelativeVerticalPosition
		{
			get { return relativeVerticalPosition; }
			set { relativeVerticalPosition = value; Refresh(); }
		}

		public RelativeHorizontalPosition RelativeHorizontalPosition
		{
			get { return relativeHorizontalPosition; }
			set { relativeHorizontalPosition = value; Refresh(); }
		}

		public VerticalAlignment VerticalAlignment
		{
			get { return verticalAlignment; }
			set { verticalAlignment = value; Refresh(); }
		}

		public HorizontalAlignment HorizontalAlignment
		{
			get { return horizontalAlignment; }
			set { horizontalAlignment = value; Refresh(); }
		}

		public WrapType WrapType
		{
			get { return wrapType; }
			set { wrapType = value; Refresh(); }
		}

		public bool BehindText
		{
			get { return behindText; }
			set { behindText = value; Refresh(); }
		}

		public override Node Clone(bool isCloneChildren)
		{
			Shape copy = new Shape(document, ShapeType);
			copy.ImageData = ImageData.CopyFor(copy);
			copy.width = width;
			copy.height = height;
			copy.top = top;
			copy.left = left;
			copy.relativeVerticalPosition = relativeVerticalPosition;
			copy.relativeHorizontalPosition = relativeHorizontalPosition;
			copy.verticalAlignment = verticalAlignment;
			copy.horizontalAlignment = horizontalAlignment;
			copy.wrapType = wrapType;
			copy.behindText = behindText;
			copy.aspectRatioLocked = aspectRatioLocked;
			return copy;
		}

		// The shape is shown by this run, which stands in a part of the document.
		internal void Attach(W.Run run)
		{
			this.run = run;
			Refresh();
		}

		internal void ImageSet()
		{
			imageChanged = true;
			Refresh();
		}

		// Rewrites the run's drawing from the current settings; nothing is written before the shape is placed
		// and has an image.
		internal void Refresh()
		{
			if (run == null || ImageData.ImageBytes == null)
				return;
			OpenXmlPartRootElement root = run.Ancestors<OpenXmlPartRootElement>().FirstOrDefault();
			if (root == null)
				return;
			OpenXmlPart part = root.OpenXmlPart;
			if (imagePart == null || hostPart != part || imageChanged)
			{
				if (imagePart != null && hostPart == part)
					part.DeletePart(imagePart);
				imagePart = AddImagePart(part, PartType(ImageData.Format));
				using (MemoryStream data = new MemoryStream(ImageData.ImageBytes))
					imagePart.FeedData(data);
				hostPart = part;
				imageChanged = false;
			}
			string relationshipId = part.GetIdOfPart(imagePart);

			DW.DocProperties existing = run.Descendants<DW.DocProperties>().FirstOrDefault();
			uint id = existing?.Id?.Value ?? root.Descendants<DW.DocProperties>().Select(d => d.Id?.Value ?? 0u).DefaultIfEmpty(0u).Max() + 1;
			run.RemoveAllChildren();
			run.AppendChild(new W.Drawing(wrapType == WrapType.Inline ? (OpenXmlElement)Inline(id, relationshipId) : Anchor(id, relationshipId)));
		}

		private static ImagePart AddImagePart(OpenXmlPart part, PartTypeInfo type)
		{
			if (part is MainDocumentPart main)
				return main.AddImagePart(type);
			if (part is HeaderPart header)
				return header.AddImagePart(type);
			if (part is FooterPart footer)
				return footer.AddImagePart(type);
			throw new System.NotSupportedException("Images can be placed in the body, headers and footers only.");
		}

		private static PartTypeInfo PartType(SKEncodedImageFormat format)
		{
			switch (format)
			{
				case SKEncodedImageFormat.Jpeg:
					return ImagePartType.Jpeg;
				case SKEncodedImageFormat.Gif:
					return ImagePartType.Gif;
				case SKEncodedImageFormat.Bmp:
					return ImagePartType.Bmp;
				default:
					return ImagePartType.Png;
			}
		}

		private long Cx
		{
			get { return (long)System.Math.Round(width * EmuPerPoint); }
		}

		private long Cy
		{
			get { return (long)System.Math.Round(height * EmuPerPoint); }
		}

		private DW.Inline Inline(uint id, string relationshipId)
		{
			return new DW.Inline(
				new DW.Extent { Cx = Cx, Cy = Cy },
				new DW.EffectExtent { LeftEdge = 0L, TopEdge = 0L, RightEdge = 0L, BottomEdge = 0L },
				new DW.DocProperties { Id = id, Name = "Picture " + id },
				new DW.NonVisualGraphicFrameDrawingProperties(new A.GraphicFrameLocks { NoChangeAspect = aspectRatioLocked }),
				Graphic(id, relationshipId))
			{
				DistanceFromTop = 0U,
				DistanceFromBottom = 0U,
				DistanceFromLeft = 0U,
				DistanceFromRight = 0U
			};
		}

		private DW.Anchor Anchor(uint id, string relationshipId)
		{
			DW.HorizontalPosition horizontal = horizontalAlignment == HorizontalAlignment.None
				? new DW.HorizontalPosition(new DW.PositionOffset(((long)System.Math.Round(left * EmuPerPoint)).ToString()))
				: new DW.HorizontalPosition(new DW.HorizontalAlignment(horizontalAlignment.ToString().ToLowerInvariant()));
			horizontal.RelativeFrom = relativeHorizontalPosition == RelativeHorizontalPosition.Page ? DW.HorizontalRelativePositionValues.Page
				: relativeHorizontalPosition == RelativeHorizontalPosition.Margin ? DW.HorizontalRelativePositionValues.Margin : DW.HorizontalRelativePositionValues.Column;
			DW.VerticalPosition vertical = verticalAlignment == VerticalAlignment.None
				? new DW.VerticalPosition(new DW.PositionOffset(((long)System.Math.Round(top * EmuPerPoint)).ToString()))
				: new DW.VerticalPosition(new DW.VerticalAlignment(verticalAlignment.ToString().ToLowerInvariant()));
			vertical.RelativeFrom = relativeVerticalPosition == RelativeVerticalPosition.Page ? DW.VerticalRelativePositionValues.Page
				: relativeVerticalPosition == RelativeVerticalPosition.Margin ? DW.VerticalRelativePositionValues.Margin : DW.VerticalRelativePositionValues.Paragraph;

			// An anchored shape is always written with no wrapping, whatever WrapType holds other
			// than Inline; Aspose.Words writes the square, tight, through or top-and-bottom
			// wrapping that is set.
			return new DW.Anchor(
				new DW.SimplePosition { X = 0L, Y = 0L },
				horizontal,
				vertical,
				new DW.Extent { Cx = Cx, Cy = Cy },
				new DW.EffectExtent { LeftEdge = 0L, TopEdge = 0L, RightEdge = 0L, BottomEdge = 0L },
				new DW.WrapNone(),
				new DW.DocProperties { Id = id, Name = "Picture " + id },
				new DW.NonVisualGraphicFrameDrawingProperties(new A.GraphicFrameLocks { NoChangeAspect = aspectRatioLocked }),
				Graphic(id, relationshipId))
			{
				DistanceFromTop = 0U,
				DistanceFromBottom = 0U,
				DistanceFromLeft = 0U,
				DistanceFromRight = 0U,
				SimplePos = false,
				RelativeHeight = 251658240U + id,
				BehindDoc = behindText,
				Locked = false,
				LayoutInCell = true,
				AllowOverlap = true
			};
		}

		private A.Graphic Graphic(uint id, string relationshipId)
		{
			return new A.Graphic(
				new A.GraphicData(
					new PIC.Picture(
						new PIC.NonVisualPictureProperties(
							new PIC.NonVisualDrawingProperties { Id = 0U, Name = "Picture " + id },
							new PIC.NonVisualPictureDrawingProperties()),
						new PIC.BlipFill(
							new A.Blip { Embed = relationshipId },
							new A.Stretch(new A.FillRectangle())),
						new PIC.ShapeProperties(
							new A.Transform2D(new A.Offset { X = 0L, Y = 0L }, new A.Extents { Cx = Cx, Cy = Cy }),
							new A.PresetGeometry(new A.AdjustValueList()) { Preset = A.ShapeTypeValues.Rectangle })))
				{ Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" });
		}
	}
}
