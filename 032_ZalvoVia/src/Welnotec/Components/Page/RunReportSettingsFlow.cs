/*
 * A button configuration that names a flow to run, required in the designer and picked from
 * registered flows, plus a CSS class. Its element usages list everything the base button reports,
 * plus the chosen flow under the Flow role. Unlike RunFlow, it sets no default caption.
 */
using TorveNor;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using Welnotec.Components.Page.Components;
using System.Collections.Generic;
using System.Linq;

namespace Welnotec.Components.Page
{
    public class RunReportSettingsFlow : ConfigurableButton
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
                flowId = value;
                OnPropertyChanged("FlowId");
            }
        }

        private string cssClass;

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new[] { "View" })]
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
            // A null result from the base becomes an empty list, so this method never returns
            // null, even when nothing is used.
            var startingList = new List<ElementUsageData>(base.GetElementUsages() ?? new ElementUsageData[0]);

            // A blank or whitespace flow id adds no entry. Otherwise the flow is appended after
            // the base usages.
            if (!string.IsNullOrWhiteSpace(FlowId))
                startingList.Add(new ElementUsageData() { ToEntityId = FlowId, Role = ElementUsageRole.Flow });

            return startingList.ToArray();
        }
    }
}
