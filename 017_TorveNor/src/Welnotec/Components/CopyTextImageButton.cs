/*
 * Designer copy-text button shown as an image. It holds an ImageInfo and its alt text, and the
 * constructor sets its name and a 120 by 30 size. Validation adds a fatal issue on top of the base
 * issues when no image is chosen. Export adds the image's entity to whatever entities it is given.
 */
namespace Welnotec.Components
{
    using System.Collections.Generic;

    using TorveNor;
    using TorveNor.Utilities.Data;
    using TorveNor.Data.ORMapper;
    using TorveNor.Design.Properties;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.ServiceLayer.Services.Image;
    using TorveNor.ServiceLayer.Utilities;

    public class CopyTextImageButton : BaseCopyTextButton, IExportable
    {
        public CopyTextImageButton()
        {
            this.ComponentName = "Copy Text Image Button";
            this.RequestedWidth = 120;
            this.RequestedHeight = 30;
        }

        private ImageInfo imageInfo;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Image", new string[] { "Common Properties" })]
        public ImageInfo ImageInfo 
        {
            get
            {
                return this.imageInfo;
            }
            set
            {
                this.imageInfo = value;
                this.OnPropertyChanged("ImageInfo");
            }
        }

        /// <summary>
        /// Starts as an empty string rather than null, so an unset alt text is never null.
        /// </summary>
        private string altText = string.Empty;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Alt Text", new string[] { "Common Properties" })]
        public string AltText
        {
            get { return this.altText; }
            set 
            {
                this.altText = value;
                this.OnPropertyChanged("AltText");
            }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            issues.AddRange(base.GetValidationIssues());

            if (this.ImageInfo == null)
            {
                // The issue is raised at BreakLevel.Fatal against the "ImageInfo" property, which
                // lets the designer point at the missing field.
                issues.Add(new ValidationIssue(this.ImageInfo, "Image not selected", null, BreakLevel.Fatal, "ImageInfo"));
            }

            return issues.ToArray();
        }

        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            // The incoming entities are copied into a new list, so the caller's array is not
            // modified.
            List<IORMEntity> IORMEntities = new List<IORMEntity>(entities);
            var exportImage = ImageInfoHelper.GetExportEntityFromImageInfo(this.ImageInfo);
            // The helper can return null, in which case the output holds exactly the input
            // entities.
            if (exportImage != null)
            {
                IORMEntities.Add(exportImage);
            }
            return IORMEntities.ToArray();
        }
    }
}
