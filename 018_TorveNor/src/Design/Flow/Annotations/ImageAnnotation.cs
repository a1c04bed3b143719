namespace TorveNor.Design.Flow.Annotations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using Decisions.Portal;
    using TorveNor.Design.ConfigurationStorage;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Flow.Service.ElementUsageAnalysis;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Properties.Attributes;
    using TorveNor.ServiceLayer.Services.Image;
    using TorveNor.Utilities;

    /// <summary>
    /// Options used by the ImageAnnotationType enum
    /// </summary>
    public enum ImageAnnotationType
    {
        /// <summary>
        /// Document
        /// </summary>
        Document,

        /// <summary>
        /// StoredImage
        /// </summary>
        StoredImage,

        /// <summary>
        /// StaticImage
        /// </summary>
        StaticImage,

        /// <summary>
        /// URL
        /// </summary>
        URL
    }

    /// <summary>
    /// Image annotation to display on the canvas.
    /// </summary>
    [Writable]
    [DataContract]
    [ValidationRules]
    public sealed class ImageAnnotation : FlowAnnotation, IValidationSource, IElementLinkProvider, IReadComplete, IWritable
    {
        /// <summary>
        /// The type of image
        /// </summary>
        private ImageAnnotationType imageType = ImageAnnotationType.URL;

        /// <summary>
        /// The image contents
        /// </summary>
        private byte[] staticImage = null;

        /// <summary>
        /// The id of the document containing the image
        /// </summary>
        private string documentId = string.Empty;

        /// <summary>
        /// The url of the image
        /// </summary>
        private string imageUrl = "http://goo.gl/DgYG8";

        #region Private Fields

        /// <summary>
        /// Whether or not to keep the aspect ratio of the image
        /// </summary>
        [WritableValue]
        private bool keepAspectRatio = true;

        /// <summary>
        /// The x coordinate to display the image at
        /// </summary>
        [WritableValue]
        private double displayX = 0;

        /// <summary>
        /// The y coordinate to display the image at
        /// </summary>
        [WritableValue]
        private double displayY = 0;

        /// <summary>
        /// The width to display the image at
        /// </summary>
        [WritableValue]
        private double displayWidth = 100;

        /// <summary>
        /// The height to display the image at
        /// </summary>
        [WritableValue]
        private double displayHeight = 50;

        /// <summary>
        /// Information about the image
        /// </summary>
        [WritableValue]
        private ImageInfo image = null;

        /// <summary>
        /// Image info temporarily used when de-serializing
        /// </summary>
        private ImageInfo tempOldImage = null;

        #endregion
        #region Properties

        /// <summary>
        /// Gets the type the image is
        /// </summary>
        [PropertyHidden]
        public ImageAnnotationType ImageType
        {
            get
            {
                // With no image, the type reads as URL, so the getter and a null image agree on
                // the default.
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
                // Setting the same type that is already shown does nothing. This includes setting
                // URL while the image is null, so no ImageInfo is created then.
                if (this.ImageType == value)
                    return;
                if (this.image == null)
                    this.image = new ImageInfo();

                // Only the kind is switched. The data for the other kinds stays in the ImageInfo,
                // so switching back can show the earlier value again.
                switch (value)
                {
                    case ImageAnnotationType.Document:
                        this.image.ImageType = ImageInfoType.Document;
                        break;
                    case ImageAnnotationType.StoredImage:
                        this.image.ImageType = ImageInfoType.StoredImage;
                        break;
                    case ImageAnnotationType.StaticImage:
                        this.image.ImageType = ImageInfoType.RawData;
                        break;
                    default:
                        this.image.ImageType = ImageInfoType.Url;
                        break;
                }

                this.OnPropertyChanged("ImageType");
                this.OnPropertyChanged("Image");
            }
        }

        /// <summary>
        /// Gets or sets the static image associated with the annotation
        /// </summary>
        [PropertyHidden]
        public byte[] StaticImage
        {
            get
            {
                return this.image != null ? this.image.RawData : null;
            }

            set
            {
                // The early return needs both the RawData kind and equal bytes. Setting the same
                // bytes while another kind is active still switches the kind to RawData.
                if (this.image != null && this.image.ImageType == ImageInfoType.RawData && ArrayUtilities.AreEqual(this.image.RawData, value))
                    return;
                if (this.image == null)
                    this.image = new ImageInfo();

                this.image.ImageType = ImageInfoType.RawData;
                this.image.RawData = value;
                this.OnPropertyChanged("StaticImage");
                this.OnPropertyChanged("Image");
            }
        }

        /// <summary>
        /// Gets or sets the id of the document to display as an image
        /// </summary>
        [PropertyHidden]
        public string DocumentId
        {
            get
            {
                return this.image != null ? this.image.DocumentId : null;
            }

            set
            {
                // Assigning a document id always makes the image a Document image, even when the
                // id is null.
                if (this.image != null && this.image.ImageType == ImageInfoType.Document && this.image.DocumentId == value)
                    return;
                if (this.image == null)
                    this.image = new ImageInfo();

                this.image.ImageType = ImageInfoType.Document;
                this.image.DocumentId = value;
                this.OnPropertyChanged("DocumentId");
                this.OnPropertyChanged("Image");
            }
        }

        /// <summary>
        /// Gets or sets the url to display as an image
        /// </summary>
        [PropertyHidden]
        public string ImageUrl
        {
            get
            {
                return this.image != null ? this.image.ImageUrl : null;
            }

            set
            {
                // Assigning a url always switches the kind to Url, so any kind-specific setter
                // also decides the kind.
                if (this.image != null && this.image.ImageType == ImageInfoType.Url && this.image.ImageUrl == value)
                    return;
                if (this.image == null)
                    this.image = new ImageInfo();

                this.image.ImageType = ImageInfoType.Url;
                this.image.ImageUrl = value;
                this.OnPropertyChanged("ImageUrl");
                this.OnPropertyChanged("Image");
            }
        }

        /// <summary>
        /// Gets or sets the image to display
        /// </summary>
        [DataMember]
        public ImageInfo Image
        {
            get
            {
                return this.image;
            }

            // The check is by reference. It then raises change events for every view of the image,
            // because all of them come from this one object.
            set
            {
                if (this.image == value)
                    return;
                this.image = value;
                this.OnPropertyChanged("Image");
                this.OnPropertyChanged("StaticImage");
                this.OnPropertyChanged("DocumentId");
                this.OnPropertyChanged("ImageUrl");
                this.OnPropertyChanged("ImageType");
            }
        }

        /// <summary>
        /// Gets or sets whether or not to keep the aspect ratio of the displayed image
        /// </summary>
        [PropertyClassification(20, "Keep aspect ratio", new[] { "Display" })]
        [DataMember]
        public bool KeepAspectRatio
        {
            get
            {
                return this.keepAspectRatio;
            }

            set
            {
                if (this.keepAspectRatio == value)
                    return;
                this.keepAspectRatio = value;
                this.OnPropertyChanged("KeepAspectRatio");
            }
        }

        /// <summary>
        /// Gets or sets the x coordinate to display the image at
        /// </summary>
        [PropertyClassification(10, "Left", new[] { "Display", "Position" })]
        [DataMember]
        public double DisplayX
        {
            get
            {
                return this.displayX;
            }

            set
            {
                if (this.displayX == value)
                    return;
                this.displayX = value;
                this.OnPropertyChanged("DisplayX");
            }
        }

        /// <summary>
        /// Gets or sets the y coordinate to display the image at
        /// </summary>
        [PropertyClassification(20, "Top", new[] { "Display", "Position" })]
        [DataMember]
        public double DisplayY
        {
            get
            {
                return this.displayY;
            }

            set
            {
                if (this.displayY == value)
                    return;
                this.displayY = value;
                this.OnPropertyChanged("DisplayY");
            }
        }

        /// <summary>
        /// Gets or sets the width to display the image at
        /// </summary>
        [PropertyClassification(10, "Width", new[] { "Display", "Size" })]
        [DataMember]
        public double DisplayWidth
        {
            get
            {
                return this.displayWidth;
            }

            set
            {
                if (this.displayWidth == value)
                    return;
                this.displayWidth = value;
                this.OnPropertyChanged("DisplayWidth");
            }
        }

        /// <summary>
        /// Gets or sets the height to display the image at
        /// </summary>
        [PropertyClassification(20, "Height", new[] { "Display", "Size" })]
        [DataMember]
        public double DisplayHeight
        {
            get
            {
                return this.displayHeight;
            }

            set
            {
                if (this.displayHeight == value)
                    return;
                this.displayHeight = value;
                this.OnPropertyChanged("DisplayHeight");
            }
        }

        /// <summary>
        /// Gets or sets the minimum width
        /// </summary>
        [PropertyHidden]
        [DataMember]
        public double MinDisplayWidth
        {
            // The minimum is fixed at 10, and the setter ignores its value. It is listed as a data
            // member only so it is sent along with the other members.
            get
            {
                return 10;
            }

            set
            {
            }
        }

        /// <summary>
        /// Gets or sets the minimum height
        /// </summary>
        [PropertyHidden]
        [DataMember]
        public double MinDisplayHeight
        {
            get
            {
                return 10;
            }

            set
            {
            }
        }
        #endregion

        #region IReadComplete, IWritable implementation

        /// <summary>
        /// Implmented to support backwards compatability. Reads the Image property from the
        /// deprecated StaticImage, DocumentId, and ImageUrl properties.
        /// </summary>
        /// <param name="stream">Data previously read into the annotation</param>
        public void Read(ReadStream stream)
        {
            // porting old stuff
            if (stream.ContainsValue("imageType"))
            {
                // Older data stored a separate imageType. Its value picks which old field fills
                // the converted ImageInfo.
                ImageAnnotationType type = stream.GetValue<ImageAnnotationType>("imageType");
                // The converted image is kept apart and not applied yet. The stored image field
                // may still be read later, and only ReadComplete can tell whether it was.
                this.tempOldImage = new ImageInfo();
                switch (type)
                {
                    case ImageAnnotationType.Document:
                        this.tempOldImage.ImageType = ImageInfoType.Document;
                        this.tempOldImage.DocumentId = stream.ContainsValue("documentId") ? stream.GetValue<string>("documentId") : null;
                        break;

                    case ImageAnnotationType.StoredImage:
                        this.tempOldImage.ImageType = ImageInfoType.StoredImage;
                        // Older stored-image data kept its image id under the documentId key.
                        this.tempOldImage.ImageId = stream.ContainsValue("documentId") ? stream.GetValue<string>("documentId") : null;
                        break;

                    case ImageAnnotationType.StaticImage:
                        this.tempOldImage.ImageType = ImageInfoType.RawData;
                        this.tempOldImage.RawData = stream.ContainsValue("staticImage") ? stream.GetValue<byte[]>("staticImage") : null;
                        break;
                    default:
                        this.tempOldImage.ImageType = ImageInfoType.Url;
                        this.tempOldImage.ImageUrl = stream.ContainsValue("imageUrl") ? stream.GetValue<string>("imageUrl") : null;
                        break;
                }
            }
        }

        /// <summary>
        /// Implemented as part of IWritable. Writes nothing as this is a deprecated class.
        /// </summary>
        /// <param name="stream">Stream used for writing data</param>
        public void Save(WriteStream stream)
        {
            // Not saving old properties
        }

        /// <summary>
        /// Implmented to support backwards compatability. Reads the Image property from the
        /// deprecated StaticImage, DocumentId, and ImageUrl properties.
        /// </summary>
        public void ReadComplete()
        {
            // porting old stuff
            if (this.tempOldImage != null && this.image == null)
                this.Image = this.tempOldImage;
        }
        #endregion
        public override void SetBounds(double x, double y, double width, double height)
        {
            // Negative sizes from a drag are turned into a positive box at the top-left corner.
            // For example, x=50 with width=-20 gives X=30 and width 20.
            this.DisplayX = width > 0 ? x : x + width;
            this.DisplayY = height > 0 ? y : y + height;
            this.DisplayWidth = Math.Abs(width);
            this.DisplayHeight = Math.Abs(height);
        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // NaN fails every comparison, so it is checked on its own. A size below 10 gives a
            // warning and not an error.
            if (Double.IsNaN(this.DisplayWidth) || this.DisplayWidth < this.MinDisplayWidth)
                issues.Add(new ValidationIssue(this, String.Format("Minimum supported width is '{0}'.", this.MinDisplayWidth), String.Empty, BreakLevel.Warning, "DisplayWidth"));
            if (Double.IsNaN(this.DisplayHeight) || this.DisplayHeight < this.MinDisplayHeight)
                issues.Add(new ValidationIssue(this, String.Format("Minimum supported height is '{0}'.", this.MinDisplayHeight), String.Empty, BreakLevel.Warning, "DisplayHeight"));

            return issues.ToArray();
        }

        public ElementUsageData[] GetElementUsages()
        {
            // With no image this returns null, not an empty array.
            return this.image != null ? this.image.GetElementUsages() : null;
        }
    }
}
