/*
 * A sub-dialog button control built on SubDataFlowControlBase that looks its flow up itself. The
 * constructor wires OnGetFlowById into the base's GetFlow event. When FlowId is later set, the
 * base refresh fetches the flow registration for the current user and rebuilds the flow inputs and
 * outputs from it. The rest adds button styling: a font that can follow the form font and an
 * optional background color, each with setters that also refresh the property that depends on
 * them.
 */
using NorbeTix.UI;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace Welnotec.Designers.Flows.Executioner
{
    [Writable]
    [CategoryClassification(0, new[] { " Data" })]
    [CategoryClassification(1, new[] { "Input Data" })]
    [CategoryClassification(2, new[] { "Flow Data" })]
    public class SilverSubDataFlowButton : SubDataFlowControlBase, NorbeTix.UI.Forms.ISurfaceAware, NorbeTix.UI.Core.FormDesignerModel.IActionableFormComponent
    {
        public SilverSubDataFlowButton()
            : base()
        {
            // Attached first so that any later set of FlowId finds a handler; with no handler the
            // base refresh only clears the lists for a blank ID and otherwise leaves them as they
            // were.
            GetFlow += OnGetFlowById;
            // Each new button gets a fresh GUID as its component ID and a default size of 120 by
            // 25.
            this.ComponentId = System.Guid.NewGuid().ToString();
            this.RequestedWidth = 120;
            this.RequestedHeight = 25;
        }

        /// <summary>
        /// Looks the configured flow up as the current thread's user and hands it to the callback.
        /// </summary>
        public void OnGetFlowById(System.Action<TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration> callBack)
        {
            var registeredFlow = TorveNor.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageService.GetInternal(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), this.FlowId, false);
            // The callback runs synchronously here, so the helper has already rebuilt FlowInputs
            // and FlowOutputs before UpdateFlowData raises its change notices.
            callBack(registeredFlow);
        }

        LabelAttributes buttonFontAttributes;
        bool overrideBackgroundColor = false;
        DesignerColor backgroundColor = null;

        [WritableValue]
        [PropertyClassification(20, "Button Font Attributes", new string[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes TextFont
        {
            get
            {
                return GetLabelAttributes(useFormFont, ref buttonFontAttributes);
            }
            set
            {
                // A null font is replaced by a new LabelAttributes, so this setter never stores
                // null.
                if (value == null)
                    this.buttonFontAttributes = new LabelAttributes();
                else
                    this.buttonFontAttributes = value;
                this.OnPropertyChanged("TextFont");
            }
        }

        bool useFormFont = false;
        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new string[] { "View" })]
        public bool UseFormFont
        {
            get
            {
                return useFormFont;
            }
            set
            {
                // TextFont is raised as well because its getter depends on useFormFont.
                this.ChangeProperty(ref this.useFormFont, value, new string[] { "UseFormFont", "TextFont" });
            }
        }

        [WritableValue]
        [PropertyClassification(16, "Override Background Color", new[] { "View" })]
        public bool OverrideBackgroundColor
        {
            get
            {
                return overrideBackgroundColor;
            }
            set
            {
                // BackgroundColor is raised as well, since its hidden state in the grid follows
                // this flag.
                this.ChangeProperty(ref this.overrideBackgroundColor, value, "OverrideBackgroundColor", "BackgroundColor");
            }
        }

        [WritableValue]
        [PropertyClassification(17, "Background Color", new[] { "View" })]
        [PropertyHiddenByValue("OverrideBackgroundColor", true, false)]
        public DesignerColor BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                this.ChangeProperty(ref this.backgroundColor, value, "BackgroundColor");
            }
        }

        public override string GetFlowId()
        {
            // Reads the same field that the base FlowId property reads and writes.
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
