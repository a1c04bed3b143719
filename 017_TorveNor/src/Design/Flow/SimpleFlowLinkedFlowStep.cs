/*
 * Linked-flow step used inside simple flows that differs from its base only in its default shape
 * settings. Those settings are built lazily on the first read and cached. A caller can replace
 * them through SetDefaultShapeSettings, after which the getter returns the replacement.
 */
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow
{
    // ReSharper disable once InconsistentNaming
    public class SimpleFlowLinkedFlowStep : LinkedFlowStep
    {
        public SimpleFlowLinkedFlowStep(ElementRegistration flowData) : base(flowData)
        {
        }

        public SimpleFlowLinkedFlowStep()
        {
        }

        public SimpleFlowLinkedFlowStep(string flowId, bool avoidRefreshingRegistration) : base(flowId,
            avoidRefreshingRegistration)
        {
        }

        public SimpleFlowLinkedFlowStep(string flowId) : base(flowId)
        {
        }

        private FlowStepShapeSettings _defaultShapeSettings;

        /// <summary>
        /// Holds either the lazily built defaults or a value injected through
        /// SetDefaultShapeSettings; the getter treats both the same way.
        /// </summary>
        private FlowStepShapeSettings _overrideSettings;

        public override FlowStepShapeSettings DefaultShapeSettings
        {
            get
            {
                // Cached or injected settings take priority, so the defaults are built only when
                // this field is null.
                if (_overrideSettings != null) return _overrideSettings;

                // The defaults are a 74 by 74 image shape with a transparent zero-width border, a
                // blue background and the general step image.
                return _overrideSettings = new FlowStepShapeSettings()
                {
                    ShapeType = FlowStepShapeType.Image,
                    Width = 74,
                    Height = 74,
                    ShapeSettings =
                    {
                        BorderWidth = 0,
                        BorderColor = new DesignerColor() { ColorName = "transparent" },
                        BackgroundColor = new DesignerColor() { ColorName = "#467dd6" }
                    },

                    HasImage = true,
                    Image = new ImageInfo()
                    {
                        ImageId = "flow step images|general_white.svg",
                        ImageType = ImageInfoType.StoredImage
                    }
                };
            }
        }

        /// <summary>
        /// Passing null makes the next read rebuild the defaults.
        /// </summary>
        public void SetDefaultShapeSettings(FlowStepShapeSettings value)
        {
            _overrideSettings = value;
        }
    }
}
