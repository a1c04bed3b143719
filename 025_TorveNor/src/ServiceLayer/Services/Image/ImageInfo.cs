/*
 * Describes one image by where it comes from. ImageType picks the source, which is a document id,
 * a URL, a stored image id or raw bytes, and the matching property holds the reference. Each
 * source setter ignores an unchanged value and otherwise raises PropertyChanged with the
 * property's name. ToString builds a short label from the field that the current ImageType
 * selects. GetElementUsages reports the stored image id and the document id as links whatever the
 * source type is. ImageParams separately carries an SVG name, a size and an optional color.
 */
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContentManagement.File;
using TorveNor.Utilities;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Text;

namespace TorveNor.ServiceLayer.Services.Image
{
    [DataContract]
    [Writable]
    public class ImageInfo : INotifyPropertyChanged, IElementLinkProvider
    {
        #region "Properties"
        
        [WritableValue]
        [DataMember]
        [PropertyClassification(10, "Image Source", "Image Information")]
        public ImageInfoType ImageType
        {
            get
            {
                return imageType; 
            }
            set
            {
                // An equal value returns early, so assigning the same value raises no
                // PropertyChanged event.
                if (imageType == value)
                    return;

                imageType = value;
                OnPropertyChanged("ImageType");
            }
        }
        
        [WritableValue]
        [DataMember]
        [PropertyClassification(20, "Document", "Image Information")]
        [PropertyHiddenByValue("ImageType", ImageInfoType.Document, false)]
        public string DocumentId
        {
            get 
            {
                return documentId; 
            }
            set
            {
                if (documentId == value)
                    return;

                documentId = value;
                OnPropertyChanged("DocumentId");
            }
        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(20, "URL", "Image Information")]
        [PropertyHiddenByValue("ImageType", ImageInfoType.Url, false)]
        public string ImageUrl
        {
            get
            {
                
                return imageUrl;
            }
            set
            {
                
                if (imageUrl == value)
                    return;

                imageUrl = value;
                OnPropertyChanged("ImageUrl");
            }
        }

        [WritableValue]
        [DataMember]     
        [PropertyClassification(20, "Stored Image", "Image Information")]
        [PropertyHiddenByValue("ImageType", ImageInfoType.StoredImage, false)]
        public string ImageId
        {
            get
            {
                return imageId;
            }
            set
            {
                if (imageId == value)
                    return;

                imageId = value;
                OnPropertyChanged("ImageId");
            }
        }

        [WritableValue]
        [DataMember]    
        [PropertyClassification(20, "Image File", "Image Information")]
        [PropertyHiddenByValue("ImageType", ImageInfoType.RawData, false)]
        public byte[] RawData
        {
            get
            {
                return rawData;
            }
            set
            {
                // For a byte array this compares references, not contents, so assigning a new
                // array holding the same bytes still raises the event.
                if (rawData == value)
                    return;

                rawData = value;
                OnPropertyChanged("RawData");
            }
        }

        /// <summary>
        /// ImageName shows up only in ToString's RawData label, and unlike the source properties
        /// above it raises no change event.
        /// </summary>
        [WritableValue]
        [DataMember]
        [PropertyHidden]
        public string ImageName { get; set; }
        
        [WritableValue]
        [DataMember]
        [PropertyHidden]
        public string ImageFileReferenceId { get; set; }

        #endregion

        /// <summary>
        /// A new instance starts as RawData with null bytes, while the three string sources start
        /// empty rather than null.
        /// </summary>
        private ImageInfoType imageType = ImageInfoType.RawData;
        private string documentId = string.Empty;
        private string imageUrl = string.Empty;
        private string imageId = string.Empty;
        private byte[] rawData = null;

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event field is null, and this check keeps the call from
            // throwing.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.imageType);
            sb.Append(": ");
            // Only the field for the current ImageType is printed after the enum name, so a
            // Document with id "abc" gives "Document: abc". For RawData a null array counts as 0
            // bytes, as in "RawData: logo.png-0 bytes". For StoredImage only the text after the
            // first '|' is shown, so "a|b|c" prints "b|c".
            if (this.imageType == ImageInfoType.Document)
                sb.Append(this.documentId);
            else if (this.imageType == ImageInfoType.RawData)
                sb.AppendFormat("{0}-{1} bytes", this.ImageName, (this.rawData ?? new byte[0]).Length);
            else if (this.imageType == ImageInfoType.StoredImage)
                sb.AppendFormat((this.imageId ?? string.Empty).Contains("|") ? imageId.Substring(imageId.IndexOf('|') + 1) : imageId);
            else if (this.imageType == ImageInfoType.Url)
                sb.AppendFormat(this.imageUrl);
            return sb.ToString();
        }



        #region IElementLinkProvider Members
        public ElementUsageData[] GetElementUsages()
        {
            System.Collections.Generic.List<ElementUsageData> usages = new System.Collections.Generic.List<ElementUsageData>();
            // Both ids are checked regardless of ImageType, so an id left over from an earlier
            // source choice is still reported. Empty or whitespace-only ids are skipped.
            if (!string.IsNullOrWhiteSpace(this.ImageId))
                usages.Add(new ElementUsageData() { ToEntityId = this.ImageId, Role = "Image" });
            if (!string.IsNullOrWhiteSpace(this.DocumentId))
                usages.Add(new ElementUsageData() { ToEntityId = this.DocumentId, Role = "Document" });
            // Returns an empty array, not null, when neither id is set.
            return usages.ToArray();
        }
        #endregion
    }

    /// <summary>
    /// The constructor copies all four fields, and color is null when the caller leaves it out.
    /// </summary>
    [DataContract]
    public struct ImageParams
    {
        [DataMember]
        public string svgName;
        [DataMember]
        public int width;
        [DataMember]
        public int height;
        [DataMember]
        public string color;

        public ImageParams(string svgName, int width, int height, string color = null)
        {
            this.svgName = svgName;
            this.width = width;
            this.height = height;
            this.color = color;
        }
    }
}
