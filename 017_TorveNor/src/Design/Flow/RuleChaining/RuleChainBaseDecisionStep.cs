/*
 * Runs a hidden rule that this flow step owns, through the RuleEngine, when the step executes. The
 * rule is identified as "flowId.stepId.rule". The first read of RuleId creates and saves that rule
 * in the flow's folder, provided the step has a flow and flow step but no stored id. GetRule,
 * GetOutputData, validation, and the export, delete, undelete and clone hooks all read RuleId, so
 * any of them can cause that creation. Output data comes from the stored rule's first outcome and
 * is copied onto each outcome scenario. ResetName keeps the registration's name in line with the
 * flow and step names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.RuleChaining
{
    [Writable]
    public class RuleChainBaseDecisionStep : AbstractRuleChainBaseDecisionStep, IExportable, ICascadeDeleteEntity, ICloneEntitiesOnCopy
    {
        /// <summary>
        /// Persisted id of the owned rule registration; it stays null until the RuleId getter
        /// creates the rule or a value is assigned.
        /// </summary>
        [WritableValue]
        private string ruleId = null;

        /// <summary>
        /// Fetches and stores the ElementRegistration records for the owned rule.
        /// </summary>
        private ORM<ElementRegistration> orm = new ORM<ElementRegistration>();

        protected override ImageInfo GetImageInfo()
        {
            return new ImageInfo()
            {
                ImageType = ImageInfoType.StoredImage,
                ImageId = "flow step images|rule-statement_white.svg"
            };
        }

        public override DataDescription[] GetOutputData()
        {
            // The null-propagation chain gives an empty array when there is no rule, no outcome
            // list or an empty outcome list. Only the first outcome's outputs are used.
            DataDescription[] outputs = GetRule()?.OutcomeData?.FirstOrDefault()?.OutputData ?? new DataDescription[0];
            List<DataDescription> result = new List<DataDescription>();

            if (outputs != null)
            {
                foreach (DataDescription output in outputs)
                {
                    result.Add(output);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Reads the ruleId field rather than the property, so running never triggers rule
        /// creation. The engine result is converted to DataPair[] by Rule.EnsureResultAsDataPairs.
        /// </summary>
        public override DataPair[] RunRule(StepStartData data, DataPair[] dataToRun)
        {
            using (DebugFlowContext.CreateDebugContext(data.FlowTrackingID, false))
            {
                return Rule.EnsureResultAsDataPairs(RuleEngine.RunRule(ruleId, dataToRun));
            }
        }

        protected override void ResetName()
        {
            ElementRegistration registration = GetRule();

            if (registration != null)
            {
                // Same naming pattern as the RuleId getter. For flow "Orders" and step "Check"
                // this gives "Orders Check Rule". Unlike CreateRule, this name is not passed
                // through RenameIfBusy.
                string statementRuleName = Flow.Name + " " + FlowStep.Name + " Rule";

                if (registration.EntityName != statementRuleName)
                {
                    registration.EntityName = statementRuleName;
                    // Stores only the entity_name column, and only when the name actually changed.
                    this.orm.Store(registration, false, false, new string[] { "entity_name" });
                }
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                DataDescription[] data = GetOutputData();
                OutcomeScenarioData[] outcomes = base.OutcomeScenarios;

                if (outcomes.IsNotEmpty() && data.IsNotEmpty())
                {
                    // Each outcome gets its own copy of the rule's outputs. When the rule has no
                    // outputs, the base outcomes' data is left unchanged.
                    Array.ForEach(outcomes, o => o.OutputData = data.ToArray());
                }

                return outcomes;
            }
        }

        private ElementRegistration GetRule()
        {
            // Goes through the property, so the rule may be created here. The result is null when
            // the step is not attached to a flow and step.
            if (!string.IsNullOrEmpty(RuleId))
            {
                return this.orm.Fetch(RuleId);
            }
            else
            {
                return null;
            }
        }

        public static string BuildStatementRuleId(string flowId, string stepId)
        {
            // For flow "f1" and step "s2" this gives "f1.s2.rule".
            // RuleChainRule.ProcessInputDeclaration splits this id on '.' to recover the flow and
            // step.
            return flowId + "." + stepId + ".rule";
        }

        [PropertyClassification(0, "Rule", new string[] { "Settings" })]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Rule }, typeof(RuleChainRule), PickerActions.Edit)]
        public string RuleId
        {
            get
            {
                // Without a flow or step this returns null, even if the field holds an id.
                if (Flow == null || FlowStep == null)
                {
                    return null;
                }

                if (string.IsNullOrEmpty(ruleId))
                {
                    // This local shadows the field inside this block. The id returned by
                    // CreateRule equals the built id, and it is stored in the field.
                    string ruleId = BuildStatementRuleId(this.Flow.Id, this.FlowStep.Id);
                    string statementRuleName = Flow.Name + " " + FlowStep.Name + " Rule";

                    this.ruleId = CreateRule(ruleId, statementRuleName, this.Flow.Source.EntityFolderID);
                }
                
                // Outside the block, ruleId refers to the field again.
                return ruleId;
            }
            set
            {
                // No creation or checking happens here. Assigning null or empty makes the next
                // read create the rule again.
                ruleId = value;
                this.OnPropertyChanged(nameof(RuleId));
            }
        }

        private string CreateRule(string registrationId, string proposedName, string folderId)
        {
            // Makes the proposed name unique among rules in the target folder, and the
            // registration gets the same name.
            string ruleNameToUse = ElementRegistrationUtils.RenameIfBusy(TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType.Rule, folderId, proposedName);

            Rule newRule = new Rule();
            newRule.Name = ruleNameToUse;
            newRule.MultipleOutputData = new FlowInputDataDescription[] { };
            newRule.SetRuleBehaviorType(typeof(RuleChainRule));

            ElementRegistration ruleRegistrationToSave = new ElementRegistration()
            {
                EntityFolderID = folderId,
                ComponentRegistrationId = registrationId,
                ElementAttribute = new ElementType[] { TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType.Rule },
                Hidden = true,
                EntityName = ruleNameToUse
            };

            // Saves the hidden registration together with the serialized Rule as its configuration
            // data. The caller's id is returned unchanged.
            ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), ruleRegistrationToSave, TorveNor.Design.ConfigurationStorage.Attributes.WritableHelper.Write(newRule));

            return registrationId;
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            // Starts from the base issues and treats a null result as empty. Then it appends the
            // owned rule's own issues when the rule and its object both exist.
            List<ValidationIssue> thisIssues = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);

            if (GetRule() != null)
            {
                if(GetRule().GetObject<Rule>(true) != null)
                {
                    thisIssues.AddRange(GetRule().GetObject<TorveNor.Design.Flow.Rule>(true).GetValidationIssues() ?? new ValidationIssue[0]);
                }
            }

            return thisIssues.ToArray();
        }

        private ElementRegistration[] GetOwnedRegistrations(bool includeDeleted = false)
        {
            if (string.IsNullOrEmpty(RuleId))
            {
                return new ElementRegistration[0];
            }


            // Yields zero or one registration. The includeDeleted flag is passed on so that
            // undelete can find a logically deleted rule.
            return new ElementRegistration[] { ElementRegistrationUtils.Fetch(RuleId, includeDeleted) };
        }

        #region Export/Import

        public TorveNor.Data.ORMapper.IORMEntity[] GetExportEntities(TorveNor.Data.ORMapper.IORMEntity[] entities)
        {
            // Exports the owned rule registration and ignores the passed entities.
            return GetOwnedRegistrations();
        }

        #endregion

        #region Cascade Delete

        public IORMEntity[] GetEntitiesToDelete()
        {
            return GetOwnedRegistrations();
        }

        public ILogicalDeleteEntity[] GetEntitiesToUndelete()
        {
            // Passes true so that an already deleted rule registration can be found and restored.
            return GetOwnedRegistrations(true);
        }

        #endregion

        #region Cloning

        public TorveNor.Data.ORMapper.IORMEntity[] GetEntitiesToCloneOnCopy()
        {
            // Copying the step also clones its rule registration.
            return GetOwnedRegistrations();
        }

        #endregion
    }
}
