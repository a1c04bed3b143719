/*
 * A flow step that shows an image in place of its name. The image is kept locally in the image
 * field but mirrored into the attached FlowStep's ShapeSettings. The Image getter pulls it back
 * from ShapeSettings whenever that has an image, and the setter pushes it in and resizes the step.
 * Label likewise reads and writes FlowStep.Name once the step is attached, and uses the base
 * flowStepName before that. FlowStep change events become Image and Label notifications, and the
 * "Reset Size from Image" action reruns the resize.
 */
using System.ComponentModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using System.Runtime.Serialization;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.Drawing;
using TorveNor.Design.Properties.Attributes;
using System;
using System.Linq;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Annotations
{
    [Writable]
    public class ImageAnnotationStep : BaseAnnotationStep, IPlatformEntity, IStepWithDefaultShapeSettings, IElementLinkProvider
    {

        [DataMember]
        [PropertyClassification(20, "Image", new String[] { "Image" })]
        public ImageInfo Image
        {
            get
            {
                // The getter also overwrites the local field with the ShapeSettings image, so the
                // field follows edits made on the step's shape.
                ImageInfo retVal = image = this.FlowStep?.ShapeSettings?.HasImage == true ? this.FlowStep?.ShapeSettings?.Image : image;
                return retVal;
            }
            set
            {
                image = value;

                if (this.FlowStep != null)
                {
                    if (this.FlowStep.ShapeSettings == null)
                    {
                        // Creates settings bound to the step if none exist yet, so the image has
                        // somewhere to live.
                        this.FlowStep.ShapeSettings = new FlowStepShapeSettings(this.FlowStep);
                    }
                    this.FlowStep.ShapeSettings.Image = image;
                    this.FlowStep.ShapeSettings.HasImage = image != null;
                    this.FlowStep.ShapeSettings = this.FlowStep.ShapeSettings; //This is here on purpose, to trigger a ping
                }

                // Runs even with no FlowStep attached, in which case ResetImageSize returns at
                // once.
                ResetImageSize();
            }
        }

        [WritableValue]
        private ImageInfo image;

        [DataMember]
        [PropertyClassification(190, "Label", new String[] { "Configuration Defaults" })]
        public string Label
        {
            get
            {
                if (this.FlowStep != null)
                    return this.FlowStep.Name;
                return base.flowStepName;
            }
            set
            {
                // Before attachment the name is held locally and its change is raised here. After
                // attachment, the FlowStep's own change event comes back through
                // OnFlowStepOnPropertyChanged as a Label notification.
                if (this.FlowStep == null && base.flowStepName != value)
                {
                    base.flowStepName = value;
                    OnPropertyChanged(nameof(Label));
                }
                else if (this.FlowStep != null)
                {
                    this.FlowStep.Name = value;
                }
            }
        }

        public FlowStepShapeSettings DefaultShapeSettings
        {
            get
            {
                // With no image, or an image of unknown size, this falls back to 74 by 74 and a
                // stored placeholder image. Borders and background are transparent, so only the
                // image shows.
                var imageSize = image?.GetImageSize();

                return new FlowStepShapeSettings()
                {
                    ShapeType = FlowStepShapeType.Image,
                    Width = imageSize?.Width ?? 74,
                    Height = imageSize?.Height ?? 74,
                    ShapeSettings = new FlowStepCustomShapeSettings()
                    {
                        BorderWidth = 0,
                        BorderColor = DesignerColor.Transparent,
                        OverrideBackgroundColor = true,
                        BackgroundColor = DesignerColor.Transparent,
                    },
                    HasImage = true,
                    Image = image ?? new ImageInfo()
                    {
                        ImageId = "flow step images|image_viewer.svg",
                        ImageType = ImageInfoType.StoredImage
                    },
                    ImageWidth = imageSize?.Width ?? 74,
                    ImageHeight = imageSize?.Height ?? 74,
                };
            }
        }

        [WritableValue]
        private bool keepAspectRatio = true;

        public override void AddedToFlow()
        {
            base.AddedToFlow();

            // When the step joins a flow, an image set beforehand is copied into the step's
            // ShapeSettings so that it appears.
            if (this.image != null && this.FlowStep != null)
            {
                if (this.FlowStep.ShapeSettings == null)
                {
                    this.FlowStep.ShapeSettings = new FlowStepShapeSettings(this.FlowStep);
                }
                if (image != null)
                {
                    this.FlowStep.ShapeSettings.Image = this.image;
                    this.FlowStep.ShapeSettings.HasImage = this.image != null;
                }
                else
                {
                    image = this.FlowStep.ShapeSettings?.Image;
                }
            }

            if (this.FlowStep != null)// hide name in flow since image is showing in flow
            {
                this.FlowStep.Name = string.Empty;
            }
        }

        protected override void OnFlowStepOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            base.OnFlowStepOnPropertyChanged(sender, args);

            // Every ShapeSettings replacement is reported as an Image change, which is what
            // reassigning ShapeSettings to itself relies on.
            if (args.PropertyName == nameof(this.FlowStep.ShapeSettings))
            {
                OnPropertyChanged(nameof(Image));
            }
            if (args.PropertyName == nameof(this.FlowStep.Name))
            {
                OnPropertyChanged(nameof(Label));
            }
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[]
            {
                new SimpleAction("Reset Size from Image", "", ResetImageSize),
            };
        }
        /// <summary>
        /// Sizes the step to the image plus 4 on each axis, while ImageWidth and ImageHeight keep
        /// the image's own size. For example, a 120x80 image gives ImageWidth 120, ImageHeight 80,
        /// Width 124 and Height 84, which are then copied to Width/WidthProxy and
        /// Height/HeightProxy. The method skips when the step is detached, has no image, uses a URL
        /// image, or when the size is unknown or empty.
        /// </summary>
        private void ResetImageSize()
        {
            if (this.FlowStep == null)
                return;
            var image = this.image;
            if (image == null || image.ImageType == ImageInfoType.Url)
            {
                return;
            }
            Size? imageSize = image.GetImageSize();

            if (imageSize != null)
            {
                if (!imageSize.Value.IsEmpty)
                {
                    var shapeSettings = this.FlowStep.ShapeSettings;
                    shapeSettings.Width = (shapeSettings.ImageWidth = imageSize.Value.Width) + 4;
                    shapeSettings.Height = (shapeSettings.ImageHeight = imageSize.Value.Height) + 4;

                    this.FlowStep.ShapeSettings = shapeSettings;
                    this.FlowStep.WidthProxy = this.FlowStep.Width = shapeSettings.Width.Value;
                    this.FlowStep.HeightProxy = this.FlowStep.Height = shapeSettings.Height.Value;
                    this.FlowStep.SetHSize();
                }
            }
        }

        public override DataPair[] GetAdditionalData()
        {
            // Copies the base pairs, starting from an empty list when base returns null, and
            // appends a true __isImageAnnotation pair.
            return (base.GetAdditionalData() ?? new DataPair[0]).ToList().Also(list =>
            {
                list.Add(new DataPair("__isImageAnnotation", true));
            }).ToArray();
        }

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

        public ElementUsageData[] GetElementUsages()
        {
            return image?.GetElementUsages();
        }

        public string GetEntityShortName()
        {
            return "Image Annotation";
        }

        public string GetEntityDescription()
        {
            return "Just an image annotation.";
        }
    }
}
