using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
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
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.RuleChaining
{
    /// <summary>
    /// Decision step that owns a hidden truth table, created in the flow's folder the first time
    /// its id is read, and runs it against the flow data.
    /// </summary>
    [Writable]
    public class RuleChainBaseTruthTableStep : AbstractRuleChainBaseDecisionStep, IExportable, ICascadeDeleteEntity, ICloneEntitiesOnCopy
    {
        [WritableValue]
        protected string ruleId = null;

        private ORM<ElementRegistration> orm = new ORM<ElementRegistration>();

        /// <summary>
        /// Used in the proposed table name, for example "&lt;flow&gt; &lt;step&gt; Truth Table".
        /// </summary>
        protected virtual string ShortTableName => "Truth";

        protected override ImageInfo GetImageInfo()
        {
            return new ImageInfo()
            {
                ImageType = ImageInfoType.StoredImage,
                ImageId = "behavior icons|table.svg"
            };
        }

        /// <summary>
        /// For example flow "F1" and step "S2" give "F1.S2.truthtable".
        /// </summary>
        public static string BuildTruthTableId(string flowId, string stepId)
        {
            return flowId + "." + stepId + ".truthtable";
        }

        [PropertyClassification(0, "Rule", new string[] { "Settings" })]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.TruthTable }, typeof(RuleChainTruthTable), PickerActions.Edit)]
        public virtual string RuleId
        {
            get
            {
                // Returns null when the step is detached, so the getter does not create a table
                // while the step is being deleted.
                if (this.Flow == null || this.FlowStep == null)
                    return null;
                if (string.IsNullOrEmpty(ruleId))
                {
                    var registrationId = BuildTruthTableId(this.Flow.Id, this.FlowStep.Id);
                    var proposedName = this.Flow.Name + " " + this.FlowStep.Name + " " + ShortTableName + " Table";
                    // The first read with no id creates and registers the truth table, so this
                    // getter writes to storage.
                    ruleId = ElementRegistrationUtils.CreateWithConfigurationData(this.Flow.Source.EntityFolderID, proposedName, null, ElementType.TruthTable, typeof(RuleChainTruthTable).FullName, registrationId, null, null).ComponentRegistrationId;
                }
                return ruleId;
            }
            set
            {
                ruleId = value;
                OnPropertyChanged(nameof(RuleId));
            }
        }

        public override DataDescription[] GetOutputData()
        {
            // Outputs come from the first outcome of the stored table only.
            return GetRule()?.OutcomeData?.FirstOrDefault()?.OutputData ?? new DataDescription[0];
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                DataDescription[] data = GetOutputData();
                OutcomeScenarioData[] outcomes = base.OutcomeScenarios;

                // Every outcome gets its own copy of the table's outputs.
                if (outcomes.IsNotEmpty() && data.IsNotEmpty())
                {
                    Array.ForEach(outcomes, o => o.OutputData = data.ToArray());
                }

                return outcomes;
            }
        }

        /// <summary>
        /// Keeps the hidden table's name as "&lt;flow name&gt; &lt;step name&gt; ... Table";
        /// stores only the entity_name column, and only when it differs.
        /// </summary>
        protected override void ResetName()
        {
            ElementRegistration registration = GetRule();

            if (registration != null)
            {
                string tableName = Flow.Name + " " + FlowStep.Name + " " + ShortTableName + " Table";

                if (registration.EntityName != tableName)
                {
                    registration.EntityName = tableName;
                    this.orm.Store(registration, false, false, new string[] { "entity_name" });
                }
            }
        }

        /// <summary>
        /// Runs the owned table inside a debug context for this flow run, so its trace is tied to
        /// the flow's tracking id.
        /// </summary>
        public override DataPair[] RunRule(StepStartData data, DataPair[] dataToRun)
        {
            using (DebugFlowContext.CreateDebugContext(data.FlowTrackingID, false))
            {
                return Rule.EnsureResultAsDataPairs(RuleEngine.RunRule(RuleId, dataToRun));
            }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> thisIssues = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);

            Rule table = GetRule()?.GetObject<Rule>(true);
            if (table != null)
            {
                thisIssues.AddRange(table.GetValidationIssues() ?? new ValidationIssue[0]);
            }

            return thisIssues.ToArray();
        }

        /// <summary>
        /// Reads RuleId, so calling this can create and save the table the first time.
        /// </summary>
        private ElementRegistration GetRule()
        {
            return string.IsNullOrEmpty(RuleId) ? null : this.orm.Fetch(RuleId);
        }

        private ElementRegistration[] GetOwnedRegistrations(bool includeDeleted = false)
        {
            if (string.IsNullOrEmpty(RuleId))
            {
                return new ElementRegistration[0];
            }

            return new ElementRegistration[] { ElementRegistrationUtils.Fetch(RuleId, includeDeleted) };
        }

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
