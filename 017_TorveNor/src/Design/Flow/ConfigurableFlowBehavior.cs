/*
 * Defines the "Simple Flow Step" behavior, which a designer can choose for a flow to make it act
 * as one reusable step listed under the Simple category. It hides the flow input data view. It
 * supplies a context provider that joins a "Setup" view of the flow's shared data editor with the
 * flow itself. When assigned to a flow, it stores extra data that hides the property grid and sets
 * a default step image.
 */
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Utilities;
using System.ComponentModel;

namespace TorveNor.Design.Flow
{
    public class ConfigurableFlowBehavior : DefaultFlowBehavior, IContextProviderFlowBehavior
    {
        public new const string NAME = "Simple Flow Step";

        public override string GetDescription()
        {
            return "Simple Flow Steps are like regular flows, with access to the entire step library. A flow built as a simple flow step becomes a single step that is a “black box” that can be used in a Simple Flow by a designer.";
        }

        public override string Name
        {
            get
            {
                return NAME;
            }
        }

        public override bool IsUserSettable
        {
            get
            {
                return true;
            }
        }
        public override bool ShowFlowInputData(Flow f)
        {
            return false;
        }
        
        public override string Category
        {
            get
            {
                return "Simple";
            }
        }
        
        public override bool CanChangeBehavior
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Both providers go into one composite. Lookups reach the setup editor's members under
        /// "Setup" and the flow's own members under the default behavior's name.
        /// </summary>
        public IContextProvider GetContextProvider(Flow flow)
        {
            CompositeContextProvider ctx = new CompositeContextProvider();
            ctx.AddProvider("Setup", new ReflectionContextProvider(new ConfigurableFlowSharedDataEditor(flow)));
            ctx.AddProvider(DefaultFlowBehavior.NAME, new ReflectionContextProvider(flow));
            return ctx;
        }

        public override void OnBehaviorAssigned(Flow f)
        {
            // The base setup runs first, so the two extra data values written after it are the
            // ones left for these keys.
            base.OnBehaviorAssigned(f);

            f.SetExtraData(ConfigurableFlowSharedDataEditor.HIDE_PROPERTY_GRID_KEY, true);
            f.SetExtraData(ConfigurableFlowSharedDataEditor.STEP_IMAGE, new ImageInfo()
            {
                ImageId = "flow step images|general_white.svg",
                ImageType = ImageInfoType.StoredImage
            });
        }

        public override string CreateGalleryImage
        {
            get
            {
                return "behavior icons|flow-simple-step.svg";
            }
        }
    }
}
