/*
 * An image control on the sub-dialog flow base that adds only a stored ImageInfo; the flow ID,
 * inputs and outputs come from the base. Unlike the button, it adds no handler to the base's
 * GetFlow event.
 */
using NorbeTix.UI.Forms;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Image;

namespace Welnotec.Designers.Flows.Executioner
{
    [Writable]
    [CategoryClassification(0, new[] { " Data" })]
    [CategoryClassification(1, new[] { "Input Data" })]
    [CategoryClassification(2, new[] { "Flow Data" })]
    public class SilverSubDataFlowImage : SubDataFlowControlBase
    {
        ImageInfo imageInfo;
        [WritableValue]
        [PropertyClassification(1, "Image", new string[] { "Data" })]
        public ImageInfo ImageInfo
        {
            get
            {
                return imageInfo;
            }
            set
            {
                imageInfo = value;
                // The change is raised on every set, including a set to the same image.
                OnPropertyChanged("ImageInfo");
            }
        }

        public override string GetFlowId()
        {
            return flowId;
        }

        public override FormCustomRuleInput[] GetFlowInputs()
        {
            return FlowInputs;
        }

        public override FormDataFlowOutput[] GetFlowOutputs()
        {
            return FlowOutputs;
        }
    }
}
