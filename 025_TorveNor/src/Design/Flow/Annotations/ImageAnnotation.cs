/*
 * Image annotation on a flow whose source is held in one ImageInfo, which can be a URL, a
 * document, a stored image or raw bytes. ImageType, StaticImage, DocumentId and ImageUrl are views
 * onto that single object. Setting any of them creates the ImageInfo if it is missing, switches
 * its type, and raises events for that property and Image. Read builds an ImageInfo from older
 * flat stream values into tempOldImage, and ReadComplete installs it only when no Image was
 * restored. Position and size come from SetBounds and are checked against a minimum of 10 during
 * validation.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Security.Cryptography;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.Annotations
{
	[Writable]
	[DataContract]
	[ValidationRules]
    public sealed class ImageAnnotation : FlowAnnotation, IValidationSource, IElementLinkProvider, IReadComplete, IWritable
    {
		[PropertyHidden]
        public ImageAnnotationType ImageType
        {
            get
            {
                // With no ImageInfo the type reads as URL. The RawData kind surfaces as
                // StaticImage.
                switch (image != null ? image.ImageType : ImageInfoType.Url)
                {
				case ImageInfoType.Document:
                        return ImageAnnotationType.Document;
				case ImageInfoType.StoredImage:
                        return ImageAnnotationType.StoredImage;
				case ImageInfoType.RawData:
                        return ImageAnnotationType.StaticImage;
                    default:
                        return ImageAnnotationType.URL;
                }
            }
            set
            {
                // Compared against the derived type, so setting URL while image is null returns
                // early and creates nothing.
                if (ImageType == value) return;
                if (image == null) image = new ImageInfo();

                // Only the kind changes. RawData, DocumentId and ImageUrl already on the object
                // are left in place.
                switch (value)
                {
                    case ImageAnnotationType.Document:
					image.ImageType = ImageInfoType.Document;
                        break;
                    case ImageAnnotationType.StoredImage:
					image.ImageType = ImageInfoType.StoredImage;
                        break;
                    case ImageAnnotationType.StaticImage:
					image.ImageType = ImageInfoType.RawData;
                        break;
                    default:
					image.ImageType = ImageInfoType.Url;
                        break;
                }

                OnPropertyChanged("ImageType");
                OnPropertyChanged("Image");
            }
        }

        [PropertyHidden]
        public byte[] StaticImage
        {
            get { return image != null ? image.RawData : null; }
            set
            {
				// Skips only when the image is already raw data with equal bytes. The same bytes
				// on an image of another kind still switch the type and raise events.
				if (image != null && image.ImageType == ImageInfoType.RawData && ArrayUtilities.AreEqual(image.RawData, value)) return;
				if (image == null) image = new ImageInfo();

				image.ImageType = ImageInfoType.RawData;
				image.RawData = value;

                OnPropertyChanged("StaticImage");
                OnPropertyChanged("Image");
            }
        }

        [PropertyHidden]
        public string DocumentId
        {
            get { return image != null ? image.DocumentId : null; }
            set
            {
				// Same pattern as StaticImage: no change only when the image is already a document
				// with this id.
				if (image != null && image.ImageType == ImageInfoType.Document && image.DocumentId == value) return;
				if (image == null) image = new ImageInfo();

				image.ImageType = ImageInfoType.Document;
				image.DocumentId = value;

                OnPropertyChanged("DocumentId");
                OnPropertyChanged("Image");
            }
        }

        [PropertyHidden]
        public string ImageUrl
        {
            get { return image != null ? image.ImageUrl : null; }
            set
            {
				// Switching from another kind to URL happens even when the stored URL string is
				// unchanged.
				if (image != null && image.ImageType == ImageInfoType.Url && image.ImageUrl == value) return;
				if (image == null) image = new ImageInfo();

				image.ImageType = ImageInfoType.Url;
				image.ImageUrl = value;

                OnPropertyChanged("ImageUrl");
                OnPropertyChanged("Image");
            }
        }

        [DataMember]
		public ImageInfo Image
        {
            get { return image; }
            set
            {
                // Reference comparison. All five names are raised because every view property
                // reads from this one object.
                if (image == value) return;
                image = value;
                OnPropertyChanged("Image");
                OnPropertyChanged("StaticImage");
                OnPropertyChanged("DocumentId");
                OnPropertyChanged("ImageUrl");
                OnPropertyChanged("ImageType");
            }
        }

        private ImageAnnotationType imageType = ImageAnnotationType.URL;

        private byte[] staticImage = null;

        private string documentId = "";

        private string imageUrl = "http://goo.gl/DgYG8";

        [WritableValue]
        private bool keepAspectRatio = true;

        [PropertyClassification(20, "Keep aspect ratio", "Display")]
        [DataMember]
        public bool KeepAspectRatio
        {
            get { return keepAspectRatio; }
            set
            {
                if (keepAspectRatio == value) return;
                keepAspectRatio = value;
                OnPropertyChanged("KeepAspectRatio");
            }
        }

        [WritableValue]
        private double displayX = 0;

        [PropertyClassification(10, "Left", "Display", "Position")]
        [DataMember]
        public double DisplayX
        {
            get { return displayX; }
            set
            {
                if (displayX == value) return;
                displayX = value;
                OnPropertyChanged("DisplayX");
            }
        }

        [WritableValue]
        private double displayY = 0;

        [PropertyClassification(20, "Top", "Display", "Position")]
        [DataMember]
        public double DisplayY
        {
            get { return displayY; }
            set
            {
                if (displayY == value) return;
                displayY = value;
                OnPropertyChanged("DisplayY");
            }
        }

        [WritableValue]
        private double displayWidth = 100;

        [PropertyClassification(10, "Width", "Display", "Size")]
        [DataMember]
        public double DisplayWidth
        {
            get { return displayWidth; }
            set
            {
                if (displayWidth == value) return;
                displayWidth = value;
                OnPropertyChanged("DisplayWidth");
            }
        }

        [WritableValue]
        private double displayHeight = 50;

        [PropertyClassification(20, "Height", "Display", "Size")]
        [DataMember]
        public double DisplayHeight
        {
            get { return displayHeight; }
            set
            {
                if (displayHeight == value) return;
                displayHeight = value;
                OnPropertyChanged("DisplayHeight");
            }
        }

        [WritableValue]
        private ImageInfo image = null;

        /// <summary>
        /// Holds an ImageInfo rebuilt from older stream keys between Read and ReadComplete.
        /// </summary>
        private ImageInfo tempOldImage = null;

        [PropertyHidden]
        [DataMember]
        public double MinDisplayWidth { get { return 10; } set { } }
        [PropertyHidden]
        [DataMember]
        public double MinDisplayHeight { get { return 10; } set { } }

        /// <summary>
        /// Runs only when the stream has "imageType". A missing value key leaves the matching field
        /// null. The stored-image id is read from the "documentId" key into ImageId.
        /// </summary>
        public void Read(ReadStream stream)
        {
            if (stream.ContainsValue("imageType"))
            {
                var imageType = stream.GetValue<ImageAnnotationType>("imageType");

                tempOldImage = new ImageInfo();
                switch (imageType)
                {
                    case ImageAnnotationType.Document:
					tempOldImage.ImageType = ImageInfoType.Document;
					tempOldImage.DocumentId = stream.ContainsValue("documentId") ? stream.GetValue<string>("documentId") : null;
                        break;
                    case ImageAnnotationType.StoredImage:
					tempOldImage.ImageType = ImageInfoType.StoredImage;
					tempOldImage.ImageId = stream.ContainsValue("documentId") ? stream.GetValue<string>("documentId") : null;
                        break;
                    case ImageAnnotationType.StaticImage:
					tempOldImage.ImageType = ImageInfoType.RawData;
					tempOldImage.RawData = stream.ContainsValue("staticImage") ? stream.GetValue<byte[]>("staticImage") : null;
                        break;
                    default:
					tempOldImage.ImageType = ImageInfoType.Url;
					tempOldImage.ImageUrl = stream.ContainsValue("imageUrl") ? stream.GetValue<string>("imageUrl") : null;
                        break;
                }
            }
        }

		/// <summary>
		/// Adds nothing to the stream, so the flat keys that Read looks for are not written by this
		/// class.
		/// </summary>
		public void Save(WriteStream stream) { }

        public void ReadComplete()
        {
            // Goes through the Image setter, so every view property is notified. An Image restored
            // by the serializer takes priority over the fallback.
            if (tempOldImage != null && image == null) Image = tempOldImage;
        }
        public override void SetBounds(double x, double y, double width, double height)
        {
            // A negative width flips the origin: x=50 with width=-30 gives DisplayX 20 and
            // DisplayWidth 30. Height is handled the same way.
            DisplayX = width > 0 ? x : x + width;
            DisplayY = height > 0 ? y : y + height;
            DisplayWidth = Math.Abs(width);
            DisplayHeight = Math.Abs(height);
        }

        public ValidationIssue[] GetValidationIssues()
        {
            var issues = new System.Collections.Generic.List<ValidationIssue>();

            // NaN needs its own test because NaN < 10 is false. Both issues are warnings tied to
            // the named property.
            if (double.IsNaN(this.DisplayWidth) || this.DisplayWidth < this.MinDisplayWidth)
                issues.Add(new ValidationIssue(this, string.Format("Minimum supported width is '{0}'.", this.MinDisplayWidth), string.Empty, BreakLevel.Warning, "DisplayWidth"));
            if (double.IsNaN(this.DisplayHeight) || this.DisplayHeight < this.MinDisplayHeight)
                issues.Add(new ValidationIssue(this, string.Format("Minimum supported height is '{0}'.", this.MinDisplayHeight), string.Empty, BreakLevel.Warning, "DisplayHeight"));

            return issues.ToArray();
        }

        public ElementUsageData[] GetElementUsages()
        {
            // Returns null rather than an empty array when no image is set.
            return image != null ? image.GetElementUsages() : null;
        }
    }
}
