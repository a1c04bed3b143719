/*
 * Provides a form designer rule that runs a flow for a form, exposes that flow's outputs to the
 * form and chooses which control triggers and outcomes run it. The flow is created lazily: the
 * first read of FlowId builds a start-to-end flow, saves it as a hidden registration next to the
 * form and keeps its id. SetParent should receive the form surface first. It supplies the Surface
 * used for that naming, plus the trigger and outcome lists that the property editors pick from.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow;
using TorveNor.ComponentData;
using Welnotec.Designers.Forms.Containers;
using Welnotec.Components;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.Data;

namespace NorbeTix.UI.Forms
{
    public sealed class FormRuleControlsChecklistEditorAttribute : PropertyEditorDataProviderAttribute
    {
        /// <summary>
        /// The editor is named by an assembly-qualified type string, and the data-provider filter
        /// starts switched on.
        /// </summary>
        public FormRuleControlsChecklistEditorAttribute() : base("NorbeTix.UI.Forms.FormRuleControlsChecklistEditor,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null") { this.ShowOnlyDataProviders = true; }

        public bool ShowOnlyDataProviders { get; set; }

        /// <summary>
        /// Sends the property's current value to the editor under the key showOnlyDataProviders.
        /// </summary>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            return (new Dictionary<string, object>() { { "showOnlyDataProviders", ShowOnlyDataProviders } });
        }

        bool showOnlyDataProviders;
    }

    [Writable]
    [CategoryClassification(0, "Flow Data")]
    [CategoryClassification(1, "Advanced")]
    public class FormFlowData : BaseFormDataFlow, IParentContextTargetAware, IOutcomeBasedFormRule, IBaseRuleInfo
    {
        #region Extenders
        /// <summary>
        /// Stays null until the FlowId getter creates a flow or the setter assigns one.
        /// </summary>
        [WritableValue]
        private string formFlowId;
        [PropertyHidden]
        public override string[] Triggers { get; set; }

        [PropertyHidden]
        public override string[] AllControlTriggers { get; set; }
        [PropertyHidden]
        public override string[] TriggersForHTMLPortal { get; set; }

        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow, ElementType.Sync }, typeof(FormRuleFlowBehavior), PickerActions.Edit)]
        [PropertyClassification(2, "Flow", "Flow Data")]
        public override string FlowId
        {
            get
            {
                // The first read of FlowId has a side effect: it saves a new flow through the
                // configuration storage service under the current user context.
                if (formFlowId == null)
                {
                    // create a new flow if it doesn't exist, and save it right away
                    FormSurface surface = Surface as FormSurface;
                    // If Surface is not a FormSurface, surface is null and the name becomes just "
                    // Rule Flow".
                    string flowName = surface?.Name + " Rule Flow";
                    Flow flow = new Flow(flowName);
                    flow.SetFlowBehaviorType(typeof(FormRuleFlowBehavior));
                    flow.AddStep(new FlowStep(new TorveNor.Design.Flow.StepImplementations.StartStep()) { X = 100, Y = 100 });
                    flow.AddStep(new FlowStep(new TorveNor.Design.Flow.StepImplementations.EndStep()) { X = 300, Y = 300 });
                    var registration = new TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration();
                    // Without a form surface, the flow is stored under the fixed fallback folder
                    // id.
                    registration.EntityFolderID = surface?.FolderId ?? "MY__DESIGNS__FOLDER__ID";
                    registration.Name = flowName;
                    // Example: a surface registration "abc" and a rule Id "7" give
                    // "abc.7.ruleflow". That id names the stored flow and also becomes FlowId.
                    registration.ComponentRegistrationId = Surface?.RegistrationId+"." + Id + ".ruleflow";
                    registration.ElementAttribute = new ElementType[] { ElementType.Flow, ElementType.Sync };
                    registration.Hidden = true;
                    var storageData = WritableHelper.Write(flow);
                    
                    TorveNor.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageService.Instance.SaveWithConfigurationData(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), registration, storageData);
                    registration.CheckValidation();
                    // The id is assigned only after the save and validation return. If either
                    // throws, the field stays null and the next read tries again.
                    formFlowId = registration.ComponentRegistrationId;
                }
                return formFlowId;
            }
            // Assigning an id skips flow creation entirely.
            set { formFlowId = value; OnPropertyChanged("FlowId"); }
        }

        public override string ToString()
        {
            // Falls back to a fixed label when the flow has no non-blank name.
            if(!string.IsNullOrWhiteSpace(FlowName))
            {
                return FlowName;
            }
            return "Active Form Flow";
        }

        [WritableValue]
        [ClientOption]
        [TorveNor.Design.Properties.Attributes.FormTriggerData("AllFormTriggers")]
        [PropertyClassification(10, "Triggers", "Advanced")]
        public FormTriggerData[] SelectedFormTriggers { 
            get { return selectedFormTriggers; } 
            set { selectedFormTriggers = value; OnPropertyChanged("SelectedFormTriggers");  } 
        }

        [PropertyHidden()] 
        public FormTriggerSourceData[] AllFormTriggers { get; set; }

        /// <summary>
        /// Parents that are not an IFormSurface are ignored, which leaves Surface and both lists as
        /// they were.
        /// </summary>
        public override void SetParent(object parent)
        {
            IFormSurface s = parent as IFormSurface;
            if(s != null)
            {
                Surface = s;
                // Supplies the choices for the trigger editor named on SelectedFormTriggers.
                AllFormTriggers = FormSurfaceHelpers.GetControlTriggersOnSurface(s);
                // Supplies the choices for the checklist editor on ProcessForOutcomes.
                AllOutcomes = s.GetOutcomes();
            }
        }
        private FormTriggerData[] selectedFormTriggers;
        #endregion

        #region UpdateRuleDataTrigger

        [PropertyClassification(39, "Update Flow Data Trigger", "Advanced")]
        [BooleanPropertyHidden("OutputDataToFormOutput", false)]
        [UpdateInputTriggered(null, "Update Inputs")]
        public override int UpdateRuleDataTrigger
        {
            get { return base.UpdateRuleDataTrigger; }
            set { base.UpdateRuleDataTrigger = value; }
        }
        #endregion

        #region Outputs

        [PropertyClassification(40, "Flow Outputs", "Advanced")]
        [BooleanPropertyHidden("OutputDataToFormOutput", false)]
        [LinkArrayEditor(sortOrder: ArraySortOrder.Ascending)]
        [WritableValue]
        public override FormDataFlowOutput[] FlowOutputs
        {
            get
            {
                return base.FlowOutputs;
            }
            set
            {
                base.FlowOutputs = value;
            }
        }

        public override void UpdateFormRuleData()
        {   
            // Goes through the FlowId getter, so this call can create and save the flow if none
            // exists yet.
            this.UpdateOutputs(FlowId);
        }

        #endregion

        #region Inputs
        [PropertyHidden]
        public override FormCustomRuleInput[] FlowInputs { get; set; }
        #endregion

        private bool processOnAllOutcomes = false;
        [WritableValue]
        [PropertyClassification(51, "Run On All Outcomes", "Advanced")]
        public bool ProcessOnAllOutcomes { get { return processOnAllOutcomes; } set { processOnAllOutcomes = value; OnPropertyChanged("ProcessOnAllOutcomes"); OnPropertyChanged("ProcessForOutcomes"); } }

        /// <summary>
        /// This value is kept when ProcessOnAllOutcomes changes, because that setter does not clear
        /// it.
        /// </summary>
        private string[] processForOutcomes;
        [WritableValue]
        [PropertyClassification(52, "Run For Outcomes", "Advanced")]
        [BooleanPropertyHidden("ProcessOnAllOutcomes")]
        [CheckboxListEditor("AllOutcomes")]
        public string[] ProcessForOutcomes { 
            get { return processForOutcomes; }
            set { processForOutcomes = value;
                OnPropertyChanged("ProcessForOutcomes");
            }
        }

        [PropertyHidden]
        public string[] AllOutcomes { get; set; }
    }
}
