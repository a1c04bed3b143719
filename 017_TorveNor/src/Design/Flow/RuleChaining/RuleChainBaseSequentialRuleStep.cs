/*
 * Reading RuleId with a flow and a step present creates the rule registration and an empty rule
 * flow when none exists yet, so any member that reads RuleId may write to configuration storage.
 * The declared output is taken from the rule's first outcome. RunRule runs the rule flow
 * synchronously inside a debug context bound to the caller's tracking id. GetOwnedRegistrations
 * hands the single rule registration to export, delete, undelete and copy.
 */
using System.Linq;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.RuleChaining
{
    /// <summary>
    /// A rule chain decision made by a sequential rule: a flow of the RuleChainSequentialRule
    /// behavior, made on first use in the chain's folder (id: chain id, step id, "sequentialrule"),
    /// whose inputs are the chain's data at the step and whose result data the step hands on.
    /// Its export, delete and copy take the rule along, as the truth table step does its table.
    /// </summary>
    [Writable]
    public class RuleChainBaseSequentialRuleStep : AbstractRuleChainBaseDecisionStep, IExportable, ICascadeDeleteEntity, ICloneEntitiesOnCopy
    {
        /// <summary>
        /// Empty until RuleId is either read with a flow and step present or assigned; an assigned
        /// value is used as it stands.
        /// </summary>
        [WritableValue]
        private string ruleId = null;

        /// <summary>
        /// Used only by GetRule to load the rule's registration.
        /// </summary>
        private ORM<ElementRegistration> orm = new ORM<ElementRegistration>();

        protected override ImageInfo GetImageInfo()
        {
            return new ImageInfo()
            {
                ImageType = ImageInfoType.StoredImage,
                ImageId = "flow step images|rule.svg"
            };
        }

        /// <summary>
        /// For example flow "F1" and step "S2" give "F1.S2.sequentialrule".
        /// </summary>
        public static string BuildSequentialRuleId(string flowId, string stepId)
        {
            return flowId + "." + stepId + ".sequentialrule";
        }

        [PropertyClassification(0, "Rule", new string[] { "Settings" })]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow }, typeof(RuleChainSequentialRule), PickerActions.Edit)]
        public string RuleId
        {
            get
            {
                // Without a flow and a step the id cannot be built, so null is returned and
                // nothing is created.
                if (this.Flow == null || this.FlowStep == null)
                    return null;
                if (string.IsNullOrEmpty(ruleId))
                {
                    string registrationId = BuildSequentialRuleId(this.Flow.Id, this.FlowStep.Id);
                    // A registration is created only when none with the built id exists, so later
                    // reads and other instances of the same step reuse it.
                    if (!ElementRegistrationUtils.Exists(registrationId))
                    {
                        // The registration is placed in the folder of the owning flow's source and
                        // given a readable name built from the flow and step names.
                        ElementRegistration registration = ElementRegistrationUtils.Create(UserContextHolder.GetCurrent(), this.Flow.Source.EntityFolderID, this.Flow.Name + " " + this.FlowStep.Name + " Sequential Rule", null, ElementType.Flow, null, registrationId, true);
                        Flow rule = new Flow(registration.EntityName);
                        rule.SetFlowBehaviorType(typeof(RuleChainSequentialRule));
                        // The new flow is saved as the registration's configuration data, so later
                        // loads find a flow with the RuleChainSequentialRule behavior.
                        ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), registration, ObjectGraphSerializer.Serialize(rule));
                    }
                    // The id is cached even when the registration already existed, so the
                    // existence check runs once per instance.
                    ruleId = registrationId;
                }
                return ruleId;
            }
            set
            {
                // A picked rule replaces the generated one, and an empty value makes the next read
                // rebuild the default id.
                ruleId = value;
                OnPropertyChanged(nameof(RuleId));
            }
        }

        public override DataDescription[] GetOutputData()
        {
            // Only the first outcome's output is declared; a missing rule, no outcomes or no
            // output data all give an empty array.
            return GetRule()?.OutcomeData?.FirstOrDefault()?.OutputData ?? new DataDescription[0];
        }

        public override DataPair[] RunRule(StepStartData data, DataPair[] dataToRun)
        {
            using (DebugFlowContext.CreateDebugContext(data.FlowTrackingID, false))
            {
                // A null run result is handed on as an empty array.
                return FlowEngine.StartSyncFlow(RuleId, dataToRun)?.ResultData ?? new DataPair[0];
            }
        }

        private ElementRegistration GetRule()
        {
            return string.IsNullOrEmpty(RuleId) ? null : this.orm.Fetch(RuleId);
        }

        /// <summary>
        /// includeDeleted is true only for undelete, where the registration may be logically
        /// deleted.
        /// </summary>
        private ElementRegistration[] GetOwnedRegistrations(bool includeDeleted = false)
        {
            if (string.IsNullOrEmpty(RuleId))
            {
                return new ElementRegistration[0];
            }
            return new ElementRegistration[] { ElementRegistrationUtils.Fetch(RuleId, includeDeleted) };
        }

        /// <summary>
        /// The entities passed in are not used; only the step's own rule is exported.
        /// </summary>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            return GetOwnedRegistrations();
        }

        public IORMEntity[] GetEntitiesToDelete()
        {
            return GetOwnedRegistrations();
        }

        public ILogicalDeleteEntity[] GetEntitiesToUndelete()
        {
            return GetOwnedRegistrations(true);
        }

        public IORMEntity[] GetEntitiesToCloneOnCopy()
        {
            return GetOwnedRegistrations();
        }
    }
}
