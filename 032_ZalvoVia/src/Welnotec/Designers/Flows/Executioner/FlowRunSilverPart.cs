/*
 * A designer part that keeps the ID of a flow picked in the property grid, a flag for updating on
 * report row selection and a CSS class, all marked to be written with the part. Its one piece of
 * logic reports the picked flow as an element usage so that the link to that flow can be tracked.
 */
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using NorbeTix;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Forms.Stepper;
using NorbeTix.UI.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace Welnotec.Designers.Flows.Executioner
{
    [Writable]
    public sealed class FlowRunSilverPart : SilverPart, IElementLinkProvider
    {

        string flowId;
        [WritableValue]
        [PropertyClassification(10, "Flow ID", new string[] { "Flow Info" })]
        [ElementRegistrationPickerEditor(ElementType.Flow)]
        public string FlowId
        {
            get
            {
                return flowId;
            }
            set
            {
                ChangeProperty(ref flowId, value, "FlowId");
            }
        }


        [WritableValue]
        [PropertyClassification(11, "Update On Report Row Selection", new string[] { "Flow Info" })]
        public bool UpdateOnReportRowSelection { get; set; }


        string cssClass;
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get
            {
                return this.cssClass;
            }
            set
            {
                this.cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }

        public ElementUsageData[] GetElementUsages()
        {
            List<ElementUsageData> usages = new List<ElementUsageData>();
            // A blank or whitespace ID gives an empty array rather than null, so no usage is
            // reported until a flow is picked; for example FlowId "  " yields zero entries.
            if (!string.IsNullOrWhiteSpace(FlowId))
                usages.Add(new ElementUsageData { ToEntityId = FlowId, Role = "Flow" });
            return usages.ToArray();
        }

    }
}
