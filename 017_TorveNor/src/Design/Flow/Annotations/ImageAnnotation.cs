/*
 * An image placed on a flow as an annotation, with its picture source held in the one ImageInfo in
 * the image field. ImageType, StaticImage, DocumentId and ImageUrl are hidden views onto that
 * object. Setting one of them switches the ImageInfo's type, creating the object if needed, and
 * raises its own change event and Image's, while replacing Image raises all five. Position and
 * size live in DisplayX/Y/Width/Height, are filled by SetBounds and are checked against a fixed
 * minimum of 10. Reading also accepts an older layout, staged in tempOldImage during Read and
 * applied in ReadComplete.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Utilities;
using System.Runtime.Serialization;
using NorbeTix.UI.Utilities;

namespace TorveNor.Design.Flow.Annotations
{
    /// <summary>
    /// Editor-facing choice of image source. Each value maps one-to-one onto an ImageInfoType, and
    /// StaticImage stands for raw bytes.
    /// </summary>
    public enum ImageAnnotationType
    {
        Document,
        StoredImage,
        StaticImage,
        URL
    }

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
                // With no ImageInfo the type reads as URL, as does any ImageInfoType not listed
                // below.
                switch (image?.ImageType ?? ImageInfoType.Url)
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
                // Because this compares through the getter, setting URL while image is null does
                // nothing and leaves image null, since a missing image already reads as URL.
                if (ImageType == value)
                    return;

                if (image == null)
                    image = new ImageInfo();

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

                OnPropertyChanged(nameof(ImageType));
                OnPropertyChanged(nameof(Image));
            }
        }

        [PropertyHidden]
        public byte[] StaticImage
        {
            get { return image?.RawData; }
            set
            {
                // This is a no-op only when the image is already raw data with byte-equal
                // contents. The same bytes on a URL or document image still switch the type to
                // RawData.
                if (image != null && image.ImageType == ImageInfoType.RawData && ArrayUtilities.AreEqual(image.RawData, value))
                    return;

                if (image == null)
                    image = new ImageInfo();

                image.ImageType = ImageInfoType.RawData;
                image.RawData = value;

                OnPropertyChanged(nameof(StaticImage));
                OnPropertyChanged(nameof(Image));
            }
        }

        [PropertyHidden]
        public string DocumentId
        {
            get { return image?.DocumentId; }
            set
            {
                // Returns early only when the image is already a document image with the same id.
                // Otherwise the type is forced to Document, even when the id is unchanged.
                if (image != null && image.ImageType == ImageInfoType.Document && image.DocumentId == value)
                    return;

                if (image == null)
                    image = new ImageInfo();

                image.ImageType = ImageInfoType.Document;
                image.DocumentId = value;

                OnPropertyChanged(nameof(DocumentId));
                OnPropertyChanged(nameof(Image));
            }
        }

        [PropertyHidden]
        public string ImageUrl
        {
            get { return image?.ImageUrl; }
            set
            {
                // Same rule as DocumentId: the setter returns early only when the image is already
                // a URL image with the same address.
                if (image != null && image.ImageType == ImageInfoType.Url && image.ImageUrl == value)
                    return;

                if (image == null)
                    image = new ImageInfo();

                image.ImageType = ImageInfoType.Url;
                image.ImageUrl = value;

                OnPropertyChanged(nameof(ImageUrl));
                OnPropertyChanged(nameof(Image));
            }
        }

        [DataMember]
        public ImageInfo Image
        {
            get { return image; }
            set
            {
                // This is a reference comparison, so assigning a different ImageInfo with equal
                // contents still raises all five notifications, since every derived view may have
                // changed.
                if (image == value)
                    return;

                image = value;
                OnPropertyChanged(nameof(Image));
                OnPropertyChanged(nameof(StaticImage));
                OnPropertyChanged(nameof(DocumentId));
                OnPropertyChanged(nameof(ImageUrl));
                OnPropertyChanged(nameof(ImageType));
            }
        }

        private ImageAnnotationType imageType = ImageAnnotationType.URL;

        private string documentId = string.Empty;

        private string imageUrl = "http://goo.gl/DgYG8";

        private byte[] staticImage;

        private ImageInfo tempOldImage;

        [WritableValue]
        private bool keepAspectRatio = true;
        [PropertyClassification(20, "Keep aspect ratio", new string[] { "Display" })]
        [DataMember]
        public bool KeepAspectRatio
        {
            get
            {
                return keepAspectRatio;
            }
            set
            {
                if (keepAspectRatio == value)
                    return;

                keepAspectRatio = value;
                OnPropertyChanged(nameof(KeepAspectRatio));
            }
        }

        [WritableValue]
        private double displayX = 0;
        [PropertyClassification(10, "Left", new string[] { "Display", "Position" })]
        [DataMember]
        public double DisplayX
        {
            get
            {
                return displayX;
            }
            set
            {
                if (displayX == value)
                    return;

                displayX = value;
                OnPropertyChanged(nameof(DisplayX));
            }
        }

        [WritableValue]
        private double displayY = 0;
        [PropertyClassification(20, "Top", new string[] { "Display", "Position" })]
        [DataMember]
        public double DisplayY
        {
            get
            {
                return displayY;
            }
            set
            {
                if (displayY == value)
                    return;

                displayY = value;
                OnPropertyChanged(nameof(DisplayY));
            }
        }

        [WritableValue]
        private double displayWidth = 100;
        [PropertyClassification(10, "Width", new string[] { "Display", "Size" })]
        [DataMember]
        public double DisplayWidth
        {
            get
            {
                return displayWidth;
            }
            set
            {
                if (displayWidth == value)
                    return;

                displayWidth = value;
                OnPropertyChanged(nameof(DisplayWidth));
            }
        }

        [WritableValue]
        private double displayHeight = 50;
        [PropertyClassification(20, "Height", new string[] { "Display", "Size" })]
        [DataMember]
        public double DisplayHeight
        {
            get
            {
                return displayHeight;
            }
            set
            {
                if (displayHeight == value)
                    return;

                displayHeight = value;
                OnPropertyChanged(nameof(DisplayHeight));
            }
        }

        /// <summary>
        /// The setters below discard any value, so both minimums stay fixed at 10, which is what
        /// validation compares against.
        /// </summary>
        [PropertyHidden]
        [DataMember]
        public double MinDisplayWidth
        {
            get { return 10; }
            set { }
        }

        [PropertyHidden]
        [DataMember]
        public double MinDisplayHeight
        {
            get { return 10; }
            set { }
        }

        /// <summary>
        /// Handles the older stored layout, where the source type and each source's value were
        /// separate keys. When imageType is present, it builds tempOldImage from the matching key
        /// and leaves the value null if that key is absent. A stored image takes its id from the
        /// documentId key. Without imageType, nothing is staged.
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

        public void Save(WriteStream stream)
        {
        }


        /// <summary>
        /// Runs after reading ends. The staged legacy image is applied only when no ImageInfo was
        /// read in the newer form, and it goes through the Image setter so that every derived
        /// property raises its change event.
        /// </summary>
        public void ReadComplete()
        {
            if (tempOldImage != null && image == null)
            {
                Image = tempOldImage;
            }
        }

        [WritableValue]
        private ImageInfo image;

        /// <summary>
        /// Normalizes a rectangle drawn in any direction: a negative width or height moves the
        /// origin to the opposite edge. For example, x=100 with width=-40 gives DisplayX=60 and
        /// DisplayWidth=40. A zero width keeps x as it is.
        /// </summary>
        public override void SetBounds(double x, double y, double width, double height)
        {
            DisplayX = width > 0 ? x : x + width;
            DisplayY = height > 0 ? y : y + height;
            DisplayWidth = Math.Abs(width);
            DisplayHeight = Math.Abs(height);
        }

        /// <summary>
        /// Both checks emit warnings, not errors, and each is tied to the property name at fault.
        /// NaN is tested on its own because any comparison of NaN against the minimum is false. For
        /// example, a width of 8 gives the "Minimum supported width is '10'" warning.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<ValidationIssue>();

            if (double.IsNaN(DisplayWidth) || DisplayWidth < MinDisplayWidth)
                issues.Add(new ValidationIssue(this, $"Minimum supported width is '{MinDisplayWidth}'.", string.Empty, BreakLevel.Warning, nameof(DisplayWidth)));

            if (double.IsNaN(DisplayHeight) || DisplayHeight < MinDisplayHeight)
                issues.Add(new ValidationIssue(this, $"Minimum supported height is '{MinDisplayHeight}'.", string.Empty, BreakLevel.Warning, nameof(DisplayHeight)));

            return issues.ToArray();
        }

        /// <summary>
        /// Returns null, not an empty array, when there is no image.
        /// </summary>
        public ElementUsageData[] GetElementUsages()
        {
            return image?.GetElementUsages();
        }
    }
}
