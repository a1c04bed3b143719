/*
 * Merge field extension named "Embed Image" that supplies image bytes either from a merge data
 * field or from bytes stored on the extension itself. PickImageFromData chooses the source. When
 * it is true, GetImage reads ImageField from the data pairs and accepts raw bytes or a FileData;
 * otherwise it returns the stored Image. Validation checks the data field's type only when the
 * data source is selected and a field has been chosen.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Text
{
    public class EmbedImageMergeFieldExtensions : AbstractImageMergeFieldExtension
    {
        /// <summary>
        /// Defaults to reading the image from data, so a new instance draws from ImageField.
        /// </summary>
        private bool pickImageFromData = true;
        [WritableValue]
        [PropertyClassification(new[] { "Settings" }, "Pick Image From Data", 0)]
        public bool PickImageFromData
        {
            get { return pickImageFromData; }
            set
            {
                pickImageFromData = value;
                OnPropertyChanged("PickImageFromData");
            }
        }

        private string imageField;
        [TextMergeFieldSelector(typeof(byte[]), typeof(FileData))]
        [WritableValue]
        [PropertyClassification(new[] { "Settings" }, "Image", 1)]
        [RequiredProperty("Image is required")]
        [PropertyHiddenByValue("PickImageFromData", true)]
        public string ImageField
        {
            get { return imageField; }
            set
            {
                imageField = value;
                OnPropertyChanged("ImageField");
            }
        }

        private byte[] image;
        [WritableValue]
        [PropertyClassification(new[] { "Settings" }, "Image", 1)]
        [RequiredProperty("Image is required")]
        [PropertyHiddenByValue("PickImageFromData", true, true)]
        public byte[] Image
        {
            get { return image; }
            set { image = value; }
        }

        public override byte[] GetImage(DataPair[] data)
        {
            if (!PickImageFromData)
            {
                return Image;
            }
            return GetImageFromField(ImageField, data);
        }

        protected byte[] GetImageFromField(string key, DataPair[] data)
        {
            object val;
            // A field that is not found yields null rather than an error. A field that is found
            // but holds null or any type other than byte[] or FileData throws.
            if (DataUtilities.TryGetValue(data, key, out val))
            {
                var imageInBytes = val as byte[];
                if (imageInBytes == null)
                {
                    var fileData = val as FileData;
                    if (fileData == null)
                    {
                        throw new LoggedException(string.Format("Failed to get image content from field '{0}'", key));
                    }
                    imageInBytes = fileData.Contents;
                }
                
                return imageInBytes;
            }
            return null;
        }

        /// <summary>
        /// CalculatedDataExtensionsFactory registers this type under this string as its key.
        /// </summary>
        public override string Name
        {
            get { return "Embed Image"; }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            var issues = new System.Collections.Generic.List<ValidationIssue>(base.GetValidationIssues());

            // The type check accepts byte[] or FileData, the same two forms GetImageFromField can
            // read.
            if (PickImageFromData && !string.IsNullOrEmpty(ImageField))
            {
                issues.AddRange(GetValidationIssuesForDataPath(ImageField, "ImageField", typeof(byte[]), typeof(FileData)));
            }
            return issues.ToArray();
        }
    }
}
