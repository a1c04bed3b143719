/*
 * Serves as the abstract base for a flow step with one input, "Input Collection", and one outcome,
 * "Done", which returns the data as "Output". Both are typed by the Type property, which can also
 * be set from the type of a value mapped onto the input. The step is backed by a rule stored as
 * its own registration and referenced by ruleId. Subclasses supply CreateRule and Run. CreateRule
 * is called when the step joins a flow without a usable rule, and again during validation when no
 * registration is found. Deleting, undeleting, exporting and copying the step all include that
 * rule registration, and removing the step from a flow deletes it from configuration storage.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.CoreSteps
{
    [TorveNor.Design.Flow.StepImplementations.ShapeImageAndColorProvider(null, "flow step images|filter.svg")]
    [Writable]
    public abstract class BaseRuleCollectionSortFilterStep : BaseFlowAwareStep, ISyncStep, IDataConsumer, IDataProducer, IAddedToFlow, IObjectEditorSource, IValidationSource, IFlowAwareInputMappingChanged, IPlatformEntity, ICascadeDeleteEntity, IExportable, ICloneEntitiesOnCopy
    {
        protected const string OUTPUT_PATH = "Done";
        /// <summary>
        /// MappingAdded reacts only to mappings whose InputDataName equals this exact text.
        /// </summary>
        public const string INPUT_NAME = "Input Collection";
        protected const string OUTPUT_NAME = "Output";
        /// <summary>
        /// Identifier of the rule registration owned by this step. When it is null or empty,
        /// AddedToFlow calls CreateRule and GetOwnedRegistrations returns an empty array.
        /// </summary>
        [WritableValue]
        private String ruleId;

        protected abstract void CreateRule();

        [PropertyClassification(100, "ListType", new[] { "Step Information" })]
        [ReadonlyEditor]
        public String ListTypeName
        {
            get
            {
                // The value is always derived from Type, for example "[no type specified]" when
                // Type is null. The empty setter discards any assignment.
                return Type?.GetTypeName() ?? "[no type specified]";
            }
            set { }
        }

        [WritableValue]
        private DecisionsType type = new QuameVex(typeof(string));

        [TorveNor.Utilities.validation.Rules.NullRule]
        [TorveNor.Design.Properties.PropertyClassification(new string[] { "Inputs" }, "Type", 0)]
        public DecisionsType Type
        {

            get
            {
                return this.type;
            }
            set
            {
                // Passes InputData and OutcomeScenarios alongside Type because both getters are
                // computed from this field.
                this.ChangeProperty(ref this.type, value, new[] { "Type", "InputData", "OutcomeScenarios" });
            }
        }

        [PropertyHidden]
        public string RuleId
        {
            get
            {
                return this.ruleId;
            }
            set
            {
                this.ruleId = value;
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // There is always exactly one outcome. When type is null, "Done" carries no data
                // item instead of "Output".
                return new OutcomeScenarioData[]
                {
                new OutcomeScenarioData(OUTPUT_PATH, type != null ? new DataDescription[] { new DataDescription(type, OUTPUT_NAME, true) } : new DataDescription[0])
                };
            }
        }
        public abstract ResultData Run(StepStartData data);

        public DataDescription[] InputData
        {
            get
            {
                // A null type yields no inputs, which matches the Fatal "Type is required" issue
                // raised in GetValidationIssues.
                if (Type == null)
                {
                    return new DataDescription[0];
                }
                return new DataDescription[]
                    {
                    new DataDescription(Type, INPUT_NAME, true)
                    };
            }
        }

        public void AddedToFlow()
        {
            // An existing, still-registered rule is reused. Only a missing id, or an id whose
            // element no longer exists, leads to a new rule.
            if (string.IsNullOrEmpty(this.RuleId) || !ElementRegistrationUtils.Exists(this.RuleId))
            {
                CreateRule();
            }
        }

        public void RemovedFromFlow()
        {
            // Deletion happens only when the step is attached to a flow and a flow step. If no
            // registration is found for ruleId, nothing is deleted.
            if (this.Flow != null && this.FlowStep != null)
            {
                ElementRegistration reg = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), ruleId);
                if (reg != null)
                {
                    // Deletes by the registration's ComponentRegistrationId rather than by ruleId
                    // itself.
                    ConfigurationStorageService.Instance.Delete(UserContextHolder.GetCurrent(), reg.ComponentRegistrationId);
                }
            }
        }

        public EditorInformation[] GetEditors()
        {
            var flow = this.Flow;
            var flowStep = this.FlowStep;

            // Stays empty when ruleId has no registration, so the editor is handed no registration
            // id.
            string registrationId = string.Empty;


            ElementRegistration elementRegistration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), this.ruleId);
            if (elementRegistration != null)
            {
                registrationId = elementRegistration.ComponentRegistrationId;
            }

            return new EditorInformation[]
            {
            new ElementRegistrationEditorInformation
                {
                    Name = "Open Rule",
                    RegistrationType = ElementType.Rule.ToString(),
                    EditorType = ObjectEditorType.AsPrimaryAction,
                    EditorClassName = "Silverdark.Designers.Flows.Editors.ShowElementRegistrationDesignerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                    RegistrationId = registrationId,
                    FlowSessionId = flow == null ? string.Empty : flow.EditSessionId,
                    FlowId = flow == null ? string.Empty : flow.Id,
                    FlowStepId = flowStep == null ? string.Empty : flowStep.Id
                }
            };
        }

        public string GetEntityShortName()
        {
            return GetType().Name;
        }

        public string GetEntityDescription()
        {
            return GetType().Name;
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // Returns a single primary action for editing the rule. The requested action types are
            // not consulted.
            return new BaseActionType[]
            {
            new EditRuleAction(this.RuleId) { DisplayType = ActionDisplayType.Primary }
            };
        }

        public ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<ValidationIssue>() { };
            if (Type == null)
            {
                issues.Add(new ValidationIssue(this, "Type is required", "Type is Required", BreakLevel.Fatal, "Type"));
            }

            // Counts only steps whose implementation is a CollectionFilterStep. For example, three
            // such steps named A, A and B give a count of 3 against 2 distinct names, so the
            // uniqueness issue is added.
            var filterSteps = this.Flow.Steps.Where(s => s.Step is CollectionFilterStep);
            if (filterSteps.Count() > 1 && filterSteps.Count() != (filterSteps.GroupBy(s => s.Name).Select(grp => grp.First()).Count()))
            {
                issues.Add(new ValidationIssue("Filter Step Name Should be Unique"));
            }

            // Validation also repairs the step. If no registration is found, CreateRule runs and
            // the lookup is retried once. If it is still null, the rule check below is skipped.
            var registration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), RuleId);
            if (registration == null)
            {
                CreateRule();
                registration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), RuleId);
            }

            // Any issues inside the rule itself are reported as one Fatal issue on this step.
            if (registration != null && registration.CreateObject<Rule>().GetValidationIssues().Any())
            {
                issues.Add(new ValidationIssue("Associated Rule is invalid", "Associated Rule for the Rule Collection Filter Step contains validation issues", BreakLevel.Fatal));
            }

            return issues.ToArray();
        }

        public void MappingAdded(IInputMapping mapping)
        {
            // Only value-select mappings onto the input collection adopt the mapped value's type.
            // Other mappings leave Type unchanged.
            if (mapping is SelectValueInputMapping valueMapping && mapping.InputDataName == INPUT_NAME)
            {
                DataDescription[] inputDataDescriptions = this.FlowStep.GetDataDescriptionsForStep(DataDescriptionType.Read, false, true, true);
                if (inputDataDescriptions != null)
                {
                    // Resolves the mapped value against the data readable at this step. If either
                    // the descriptions or the match is null, the type stays as it was.
                    DataDescription description = valueMapping.GetDataDescription(inputDataDescriptions);
                    if (description != null)
                    {
                        type = description.Type;
                        // Clears the mapping's explicit type name once the type comes from the
                        // mapped value's description.
                        mapping.InputDataTypeName = null;
                    }
                }
            }
        }

        public void MappingRemoved(IInputMapping mapping)
        {
        }

        private ElementRegistration[] GetOwnedRegistrations(bool includeDeleted = false)
        {
            // Returns at most one registration, the one for RuleId. includeDeleted lets the
            // undelete path find a logically deleted rule.
            if (string.IsNullOrEmpty(RuleId))
            {
                return new ElementRegistration[0];
            }

            return new[] { ElementRegistrationUtils.Fetch(RuleId, includeDeleted) };
        }

        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            // The passed entities are ignored, and the export holds only this step's rule
            // registration.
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
