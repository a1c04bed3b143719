/*
 * Supplies the shared base for most BPMN diagram steps. Each subclass passes an image id to the
 * constructor, and the step is drawn as a 75 by 75 image shape with a white background and a
 * transparent border. DefaultShapeSettings builds a fresh settings object on every read and fills
 * it through SetupRuleDefaults. SetupRuleDefaults falls back to a process image when no id was
 * given. Running the step does nothing except report the single "done" outcome declared by
 * OutcomeScenarios.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Image;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.Theme;
using System;

namespace TorveNor.Design.Flow.BPMN
{
    [Writable]
    public class BPMNBaseStep : BaseFlowAwareStep, ISyncStep, IStep, IDataProducer, IFlowEntity, IStepWithDefaultShapeSettings
    {
        /// <summary>
        /// Set once by the constructor; a null or empty value makes SetupRuleDefaults use the
        /// fallback image.
        /// </summary>
        private string imageIdName;

        [WritableValue]
        [LongTextPropertyEditor]
        public string DetailedDescription { get; set; }


        public BPMNBaseStep(string imageId)
        {
            imageIdName = imageId;
        }

        public override OutcomeScenarioData[] OutcomeScenarios => new OutcomeScenarioData[]
        {
            new OutcomeScenarioData("done")
        };

        /// <summary>
        /// Virtual so subclasses can do real work; the base returns "done", the one outcome it
        /// declares.
        /// </summary>
        public virtual ResultData Run(StepStartData data)
        {
            return new ResultData("done");
        }

        #region IStepWithDefaultShape
        public FlowStepShapeSettings DefaultShapeSettings
        {
            get
            {
                FlowStepShapeSettings settings = new FlowStepShapeSettings();
                this.SetupRuleDefaults(settings);
                return settings;
            }
        }


        public void SetupRuleDefaults(FlowStepShapeSettings settings)
        {
            settings.ShapeType = FlowStepShapeType.Image;

            settings.HasImage = true;
            settings.ImageWidth = 60;
            settings.ImageHeight = 60;
            settings.ImageOpacity = 60;
            settings.Image = new ImageInfo
            {
                ImageId = String.IsNullOrEmpty(this.imageIdName) ? "bpm-collection|process.svg" : this.imageIdName,
                ImageType = ImageInfoType.StoredImage
            };
            settings.ShapeSettings = new FlowStepCustomShapeSettings
            {
                BorderColor = DesignerColor.Transparent,
                BackgroundColor = new DesignerColor
                {
                    Type = ThemeGradientType.SolidColor,
                    ColorName = "white"
                }
            };
            settings.Width = 75;
            settings.Height = 75;
        }
        #endregion
    }
}
