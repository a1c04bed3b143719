/*
 * Configures a page button bound to a flow chosen through a flow picker. FlowId is the stored
 * target. CanChangeFlow is hidden and persisted, and it drives the visibility of the picker and of
 * the read-only FlowName and FlowPath. HasFlowId is computed from the raw id and also drives those
 * two display values. GetElementUsages adds the flow to the base usages.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using NorbeTix.UI.Controls;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Page;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Flow;
using Welnotec.Components.Page.Components;
using TorveNor.Design;

namespace Welnotec.Components.Page.ActionButtons
{
    public sealed class RunFlowButton : ActionButtonBase
    {
        string flowId;
        /// <summary>
        /// False by default; the flow picker, FlowName and FlowPath all take part of their
        /// visibility from it.
        /// </summary>
        bool canChangeFlow = false;
        string cssClass;

        [WritableValue]
        [ElementRegistrationPickerEditor(ElementType.Flow)]
        [PropertyClassification(10, "Flow", "Link Information")]
        [PropertyHiddenByValue("CanChangeFlow", true)]
        public string FlowId
        {
            get { return flowId; }
            set
            {
                // An unchanged id skips the notification, and this setter does not notify
                // HasFlowId.
                if (flowId == value)
                    return;
                flowId = value;
                OnPropertyChanged("FlowId");
            }
        }
        [WritableValue]
        [PropertyHidden]
        public bool CanChangeFlow
        {
            get { return canChangeFlow; }
            set
            {
                if (canChangeFlow == value)
                    return;
                canChangeFlow = value;
                OnPropertyChanged("CanChangeFlow");
            }
        }
        /// <summary>
        /// FlowName and FlowPath carry no WritableValue, unlike FlowId, and each uses two
        /// PropertyHiddenByValue conditions, the CanChangeFlow one with an extra true argument.
        /// </summary>
        [PropertyHiddenByValue("HasFlowId", true)]
        [PropertyClassification(10, "Flow Name", "Link Information")]
        [PropertyHiddenByValue("CanChangeFlow", true, true)]
        [ReadonlyEditor]
        public string FlowName { get; set; }
        [PropertyHiddenByValue("HasFlowId", true)]
        [PropertyClassification(10, "Flow Path", "Link Information")]
        [PropertyHiddenByValue("CanChangeFlow", true, true)]
        [ReadonlyEditor]
        public string FlowPath { get; set; }
        [PropertyHidden]
        public bool HasFlowId => !string.IsNullOrWhiteSpace(flowId);
        [WritableValue]
        [SelectStringEditor("CssClassList")]
        [PropertyClassification(-5, "Css Class", "View")]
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
            // Takes the base usages, with null read as empty, and adds one Flow entry when FlowId
            // is non-blank; for example, FlowId "abc" over a null base gives a single entry for
            // "abc".
            List<ElementUsageData> result = new List<ElementUsageData>(base.GetElementUsages() ?? new ElementUsageData[0]);
            if (!string.IsNullOrWhiteSpace(this.FlowId))
                result.Add(new ElementUsageData
                {
                    ToEntityId = FlowId,
                    Role = ElementUsageRole.Flow
                });
            return result.ToArray();
        }
    }
}
