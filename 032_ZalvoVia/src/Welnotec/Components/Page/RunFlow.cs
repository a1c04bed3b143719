/*
 * A button that runs a chosen flow. It stores the flow id, which is required and picked from
 * registered flows, plus a CSS class for its action buttons. Its element usages extend whatever
 * the base button reports with the selected flow. A new instance starts with the caption "Run
 * Flow".
 */
using TorveNor;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ViewObjects;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using Welnotec.Components.Page.Components;
using System.Collections.Generic;
using System.Linq;

namespace Welnotec.Components.Page
{
    /// <summary>
    /// A configurable button which runs a flow
    /// </summary>
    public class RunFlow : ConfigurableButton
    {
        private string flowId;

        [WritableValue]
        [RequiredProperty("Flow Id can not be null")]
        [PropertyClassification(0, "Flow", new[] { "Flow Settings" })]
        [ElementRegistrationPickerEditor(ElementType.Flow)]
        public string FlowId
        {
            get { return flowId; }
            set
            {
                // No equality check, so every assignment raises FlowId's change notification.
                flowId = value;
                OnPropertyChanged("FlowId");
            }
        }

        private string cssClass;

        [WritableValue]
        [PropertyClassification(-5, "Action Buttons Css Class", new[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get
            {
                return cssClass;
            }
            set
            {
                this.cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        public override ElementUsageData[] GetElementUsages()
        {
            // The base may return null, so null is swapped for an empty array before copying into
            // a list that can grow.
            var startingList = new List<ElementUsageData>(base.GetElementUsages() ?? new ElementUsageData[0]);

            // An id that is null, empty or only whitespace adds nothing. For example, two base
            // usages and a blank id yield those same two usages.
            if (!string.IsNullOrWhiteSpace(FlowId))
                startingList.Add(new ElementUsageData() { ToEntityId = FlowId, Role = "Flow" });

            return startingList.ToArray();
        }

        public RunFlow()
        {
            // Sets the caption a newly constructed button starts with.
            this.Text = "Run Flow";
        }

    }//RunFlow
}
