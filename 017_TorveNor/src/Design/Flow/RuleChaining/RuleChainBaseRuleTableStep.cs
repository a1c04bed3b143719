/*
 * Makes a truth-table step work with a rule table. The step owns one rule table registration,
 * created the first time RuleId is read, under an id built from the flow and step ids.
 * ShortTableName supplies part of the proposed table name, and RuleChainRuleTable is set as the
 * new table's behavior.
 */
using System.Runtime.Serialization.Json;
using System.ServiceModel.Web;
using System.ServiceModel;
using System.Xml.Serialization;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Flow.RuleChaining
{
    [Writable]
    public class RuleChainBaseRuleTableStep : RuleChainBaseTruthTableStep
    {
        /// <summary>
        /// Used in the proposed name; for example, flow "Claims" and step "Check" give "Claims
        /// Check Rule Table".
        /// </summary>
        protected override string ShortTableName => "Rule";

        public static string BuildRuleTableId(string flowId, string stepId)
        {
            // For example, flow "f1" and step "s2" give "f1.s2.ruletable", which differs from the
            // matrix rule id built for the same step.
            return flowId + "." + stepId + ".ruletable";
        }
        
        [PropertyClassification(0, "Rule", new string[] { "Settings" })]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.RuleTable }, typeof(RuleChainRuleTable), PickerActions.Edit)]
        public override string RuleId
        {
            get
            {
                // Returns null when there is no flow or step, so nothing is created while the step
                // has no flow context.
                if (this.Flow == null || this.FlowStep == null)
                    return null;
                if (string.IsNullOrEmpty(ruleId))
                {
                    var registrationId = BuildRuleTableId(this.Flow.Id, this.FlowStep.Id);
                    var proposedName = this.Flow.Name + " " + this.FlowStep.Name + " " + ShortTableName + " Table";
                    // Creates the registration in the flow's folder and stores its component
                    // registration id, so only the first read creates anything.
                    ruleId = ElementRegistrationUtils.CreateWithConfigurationData(this.Flow.Source.EntityFolderID, proposedName, null, ElementType.RuleTable, typeof(RuleChainRuleTable).FullName, registrationId, null, null).ComponentRegistrationId;
                }
                return ruleId;
            }
            set
            {
                ruleId = value;
                OnPropertyChanged("RuleId");
            }
        }
    }
}
