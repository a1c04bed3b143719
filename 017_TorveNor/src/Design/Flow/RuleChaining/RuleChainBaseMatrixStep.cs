/*
 * Runs a matrix rule as a step in a rule chain, where the step owns one hidden matrix rule
 * registration. The first read of RuleId creates that registration under an id built from the flow
 * and step ids. The rule lookups and the export, delete, undelete and copy hooks all go through
 * RuleId, so any of them can trigger that creation. At run time the rule is evaluated with the
 * step's input pairs, and its result is returned under RuleOutputName. The output type shown to
 * later steps comes from the rule's first outcome and falls back to Boolean.
 */
using System;
using System.Linq;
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
    public class RuleChainBaseMatrixStep : AbstractRuleChainBaseDecisionStep, TorveNor.ServiceLayer.Utilities.IExportable, TorveNor.ServiceLayer.ICascadeDeleteEntity, TorveNor.ServiceLayer.Utilities.ICloneEntitiesOnCopy
    {
        /// <summary>
        /// Explicit output name; when it is blank, RuleOutputName falls back to the step name.
        /// </summary>
        [WritableValue]
        private string outputName = null;
        /// <summary>
        /// Registration id of the owned matrix rule, filled the first time the RuleId getter runs.
        /// </summary>
        [WritableValue]
        private string ruleId = null;

        public override DataDescription[] GetOutputData()
        {
            ElementRegistration rule = GetRule();
            // Reads only the first output of the first outcome; if the rule or any level of that
            // chain is missing, the result is null.
            DataDescription outputData = rule?.OutcomeData?.FirstOrDefault()?.OutputData?.FirstOrDefault();
            // Without a declared output, the type defaults to Boolean and IsList to false.
            DecisionsType outputType = outputData?.Type ?? new QuameVex(typeof(Boolean));
            return new DataDescription[] {
                    new DataDescription(outputType, RuleOutputName, outputData?.IsList ?? false, false, true)
            };
        }

        public override DataPair[] RunRule(StepStartData data, DataPair[] dataToRun)
        {
            using (DebugFlowContext.CreateDebugContext(data.FlowTrackingID))
            {
                AbstractFlowTrackingData flow = FlowEngine.GetFlowTrackingData(data.FlowTrackingID);
                // A fresh GUID per call gives each evaluation its own result id.
                String resultId = System.Guid.NewGuid().ToString();
                // Evaluates the rule named by the stored field with the pairs passed in, and wraps
                // its single result under the output name.
                object result = MatrixRuleEngine.RunMatrixRule(ruleId, dataToRun, resultId);
                DataPair outputPair = new DataPair(RuleOutputName, result);
                return new DataPair[] { outputPair };
            }
        }

        protected override ImageInfo GetImageInfo()
        {
            return new ImageInfo { ImageType = ImageInfoType.StoredImage, ImageId = "flow step images|matrix_white.svg" };
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // Computed once and assigned to every scenario, so all outcomes share the same
                // output description array.
                var data = GetOutputData();
                OutcomeScenarioData[] scenarios = base.OutcomeScenarios;
                if (scenarios != null)
                {
                    Array.ForEach(scenarios, o => {
                        o.OutputData = data;
                    });
                }
                return scenarios;
            }
        }



        [PropertyClassification(1, "Rule Output Name", new string[] { "Settings" })]
        public string RuleOutputName
        {
            // For example, with no explicit name and a step named "Score" this gives "Score"; with
            // no step, or a step whose name is null, it gives "Result".
            get => !string.IsNullOrWhiteSpace(outputName) ? 
                outputName :
                FlowStep?.Name ?? "Result";
            set
            {
                outputName = value;
            }
        }

        /// <summary>
        /// One mapper instance serves both fetching the rule and storing its renamed entity name.
        /// </summary>
        ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
        /// <param name="includeDeleted">whether or not to include things that have been logically deleted</param>
        private ElementRegistration[] GetOwnedRegistrations(bool includeDeleted = false)
        {
            // Goes through RuleId, so asking for owned entities can create the rule registration
            // when the step has none yet; the result holds at most one registration.
            if (string.IsNullOrEmpty(RuleId))
                return new ElementRegistration[0];
            return new ElementRegistration[] { ElementRegistrationUtils.Fetch(RuleId, includeDeleted) };
        }

        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            IORMEntity[] ownedEntities = GetOwnedRegistrations(false);
            return ownedEntities;
        }

        public IORMEntity[] GetEntitiesToDelete()
        {
            IORMEntity[] ownedEntities = GetOwnedRegistrations(false);
            return ownedEntities;
        }

        public ILogicalDeleteEntity[] GetEntitiesToUndelete()
        {
            // Undelete passes includeDeleted so that a logically deleted rule is still found.
            ILogicalDeleteEntity[] ownedEntities = GetOwnedRegistrations(true);
            return ownedEntities;
        }

        public IORMEntity[] GetEntitiesToCloneOnCopy()
        {
            IORMEntity[] ownedEntities = GetOwnedRegistrations(false);
            return ownedEntities;
        }

        protected override void ResetName()
        {
            // Keeps the rule's entity name in line with the flow and step names. For example, flow
            // "Claims" and step "Score" give "Claims Score Matrix Rule", which is stored only when
            // it differs and only in the entity_name column.
            ElementRegistration rule = GetRule();
            if (rule != null)
            {
                string name = this.Flow.Name + " " + this.FlowStep.Name + " Matrix Rule";
                if (rule.EntityName != name)
                {
                    rule.EntityName = name;
                    orm.Store(rule, false, false, "entity_name");
                }
            }
        }

        private ElementRegistration GetRule()
        {
            // The check goes through RuleId, which can create the rule, while the fetch uses the
            // field that the getter has just filled.
            if (!string.IsNullOrEmpty(RuleId))
                return orm.Fetch(ruleId);
            return null;
        }

        public static string BuildMatrixRuleId(string flowId, string stepId)
        {
            // For example, flow "f1" and step "s2" give "f1.s2.matrixrule"; RuleChainMatrixRule
            // splits ids on '.' and reads the first two parts as the flow and step ids.
            return flowId + "." + stepId + ".matrixrule";
        }

        [PropertyClassification(0, "Rule", new string[] { "Settings" })]
        [ElementRegistrationPickerEditor(new[] { ElementType.MatrixRule }, typeof(TorveNor.Design.Flow.RuleChaining.RuleChainMatrixRule), PickerActions.Edit)]
        public string RuleId
        {
            get
            {
                // need to return null if the design file is going to be deleted.
                // it is possible for the designer behavior to get called during this process
                // throwing errors in case that there are invalid values.
                if (this.Flow == null || this.FlowStep == null)
                    return null;
                // The first read with no stored id creates a hidden rule in the flow's folder and
                // keeps its id, so later reads return the same registration.
                if (string.IsNullOrEmpty(ruleId))
                {
                    var registrationId = BuildMatrixRuleId(this.Flow.Id, this.FlowStep.Id);
                    var proposedName = this.Flow.Name + " " + this.FlowStep.Name + " Rule";
                    ruleId = CreateMatrixRule(registrationId, proposedName, this.Flow.Source.EntityFolderID);
                }
                return ruleId;
            }
            set
            {
                ruleId = value;
                OnPropertyChanged("RuleId");
            }
        }

        private string CreateMatrixRule(string registrationId, string proposedName, string folderId)
        {
            // The proposed name is changed when another matrix rule in the folder already uses it.
            string name = ElementRegistrationUtils.RenameIfBusy(ElementType.MatrixRule, folderId, proposedName);
            MatrixRule matrixRule = new MatrixRule();
            matrixRule.Name = name;
            // Binding RuleChainMatrixRule as the behavior gives the new rule the input handling
            // defined in that class.
            matrixRule.SetBehavior(typeof(TorveNor.Design.Flow.RuleChaining.RuleChainMatrixRule));
            ElementRegistration reg = new ElementRegistration
            {
                EntityFolderID = folderId,
                ComponentRegistrationId = registrationId,
                ElementAttribute = new ElementType[] { ElementType.MatrixRule },
                Hidden = true,
                EntityName = name
            };
            // Saves the hidden registration together with the serialized matrix rule; the method
            // returns the id it was given, not a value read back from the save.
            ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(),
                reg, TorveNor.Design.ConfigurationStorage.Attributes.WritableHelper.Write(matrixRule));

            return registrationId;
        }
    }
}
