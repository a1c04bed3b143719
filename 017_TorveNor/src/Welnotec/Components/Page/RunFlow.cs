/*
 * A page button with the default caption "Run Flow" that stores a flow reference and a CSS class
 * as editable properties. Both setters raise a change notification named after their property, and
 * the chosen flow is reported as an element usage in addition to the base button's usages.
 */
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using Welnotec.Components.Page.Components;

namespace Welnotec.Components.Page
{
    public class RunFlow : ConfigurableButton
    {
        public RunFlow()
        {
            this.Text = "Run Flow";
        }

        string flowId;
        [WritableValue]
        [RequiredProperty("Flow Id can not be null")]
        [PropertyClassification(0, "Flow", new string[] { "Flow Settings" })]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow })]

        public string FlowId
        {
            get
            {
                return flowId;
            }
            set
            {
                flowId = value;
                // The notification string has to match the property name exactly, or listeners
                // watching "FlowId" will miss the change.
                OnPropertyChanged("FlowId");
            }
        }

        string cssClass;
        [WritableValue]
        [PropertyClassification(-5, "Action Buttons Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        public override ElementUsageData[] GetElementUsages()
        {
            // The base may return null; an empty array stands in, so the list copy never fails and
            // the flow entry can be appended.
            List<ElementUsageData> result = new List<ElementUsageData>(base.GetElementUsages() ?? new ElementUsageData[0]);
            // A blank or whitespace-only id, such as "  ", adds nothing, leaving only the base
            // usages.
            if (!string.IsNullOrWhiteSpace(this.FlowId))
            {
                result.Add(new ElementUsageData
                {
                    ToEntityId = this.FlowId,
                    Role = ElementUsageRole.Flow
                });
            }
            return result.ToArray();
        }
    }
}
