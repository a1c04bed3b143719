/*
 * Configures a button drawn as an image with alternative text. ImageInfo is the one required
 * setting and is checked in GetValidationIssues. When the component is exported, the image is
 * turned into an extra entity through ImageInfoHelper.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using System.Collections.Generic;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.Button
{
    [Writable]
    [ClientOptionProvider]
    public class ImageLookAndFeelProvider: BaseLookAndFeelProvider, TorveNor.ServiceLayer.Utilities.IExportable
    {
        public const string NAME = "Image";
        /// <summary>
        /// Starts as an empty string rather than null, so alt text has a value before any is set.
        /// </summary>
        private string altText = string.Empty;
        private TorveNor.ServiceLayer.Services.Image.ImageInfo imageInfo;

        public ImageLookAndFeelProvider() : base()
        {
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(0, "Image", new[] { "Look And Feel" })]
        public TorveNor.ServiceLayer.Services.Image.ImageInfo ImageInfo
        {
            get
            {
                return this.imageInfo;
            }
            set
            {
                this.imageInfo = value;
                this.OnPropertyChanged(nameof(ImageInfo));
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Alt Text", new[] { "Look And Feel" })]
        public string AltText
        {
            get
            {
                return this.altText;
            }
            set
            {
                this.altText = value;
                this.OnPropertyChanged(nameof(AltText));
            }
        }


        /// <summary>
        /// Copies the given entities and appends the Document that ImageInfoHelper builds from
        /// ImageInfo. The helper's result is added only when it is not null, so the output holds
        /// either the same entities or those plus one.
        /// </summary>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            List<IORMEntity> ents = new List<IORMEntity>(entities);
            Document doc = ImageInfoHelper.GetExportEntityFromImageInfo(this.ImageInfo);
            if (doc != null)
            {
                ents.Add(doc);
            }
            return ents.ToArray();
        }

        /// <summary>
        /// Keeps every issue from the base class and adds a fatal one when no image has been
        /// chosen.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetValidationIssues());
            if (this.ImageInfo == null)
            {
                issues.Add(new ValidationIssue(this.ImageInfo, "Image not selected", null, BreakLevel.Fatal, nameof(ImageInfo)));
            }

            return issues.ToArray();
        }

    }
}
