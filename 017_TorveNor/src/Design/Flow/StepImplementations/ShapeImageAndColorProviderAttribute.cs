/*
 * Carries the visual settings for a flow step's designer shape: its colors, a stored image and an
 * optional size. Each constructor fills in only what it is given. The image-size constructor also
 * makes the shape an image with a transparent background and border. Colors and image can still be
 * set later, while shape type and size are read-only.
 */
using System;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.Image;

namespace TorveNor.Design.Flow.StepImplementations
{
	/// <summary>
	/// Inherited is true, so a derived class or an overriding method picks up a base attribute
	/// unless it declares its own.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Interface, AllowMultiple = false, Inherited = true)]
	public class ShapeImageAndColorProviderAttribute : Attribute
	{
		private DesignerColor backgroundColor;
		private DesignerColor borderColor;
		
		private ImageInfo image;

		/// <summary>
		/// These stay null unless the image-size constructor runs.
		/// </summary>
		private FlowStepShapeType? shapeType;
		private int? imageWidth;
		private int? imageHeight;

		public ShapeImageAndColorProviderAttribute()
		{

		}
		
		public ShapeImageAndColorProviderAttribute(string imageId, int imageWidth, int imageHeight)
		{
			// A blank imageId leaves Image null, but the shape type is still set to Image.
			if (!String.IsNullOrWhiteSpace(imageId))
			{
				this.image = new ImageInfo
				{
					ImageId = imageId,
					ImageType = ImageInfoType.StoredImage
				};
			}

			this.shapeType = FlowStepShapeType.Image;
			this.imageWidth = imageWidth;
			this.imageHeight = imageHeight;
			this.backgroundColor = new DesignerColor
			{
				ColorName = "transparent"
			};

			this.borderColor = new DesignerColor
			{
				ColorName = "transparent"
			};
		}
		
		public ShapeImageAndColorProviderAttribute(string backgroundColor, string imageId)
		{
			// A blank argument leaves its property null, so ("", "x") sets only Image.
			if (!String.IsNullOrWhiteSpace(backgroundColor))
			{
				this.backgroundColor = new DesignerColor
				{
					ColorName = backgroundColor
				};
			}

			if (!String.IsNullOrWhiteSpace(imageId))
			{
				this.image = new ImageInfo
				{
					ImageId = imageId,
					ImageType = ImageInfoType.StoredImage
				};
			}
		}

		public DesignerColor BackgroundColor
		{
			get { return backgroundColor; }
			set { backgroundColor = value; }
		}

		public DesignerColor BorderColor
		{
			get { return borderColor; }
			set { borderColor = value; }
		}

		public ImageInfo Image
		{
			get { return image; }
			set { image = value; }
		}

		public FlowStepShapeType? ShapeType
		{
			get { return shapeType; }
		}

		public int? ImageWidth
		{
			get { return imageWidth; }
		}

		public int? ImageHeight
		{
			get { return imageHeight; }
		}
	}
}
