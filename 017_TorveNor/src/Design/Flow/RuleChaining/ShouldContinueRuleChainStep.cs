/*
 * A flow step that continues or stops a rule chain depending on a boolean rule owned by the step.
 * When RuleId is read with a flow and step present and no rule exists yet, the rule is created
 * under the id "<flowId>.<stepId>.rule". It is stored as a hidden registration in the flow's
 * folder, with a name made unique within that folder. Start runs the rule against the last flow
 * state: a true result completes the step along its outcome paths, and any other result grays the
 * step's shape in the debug view while debugging.
 */
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.RuleChaining
{
    [Writable]
    public class ShouldContinueRuleChainStep : RuleChainBaseStep, IExportable, IVolunteerToRunStep
    {
        /// <inheritdoc />
        public override bool ShouldRun(AbstractFlowTrackingData trackingData)
        {
            return ProcessHistoricalShouldRun(this.Flow, this.FlowStep, trackingData);
        }

        protected override ImageInfo GetImageInfo()
        {
            return new ImageInfo { ImageType = ImageInfoType.StoredImage, ImageId = "flow step images|pause_white.svg" };
        }

        /// <inheritdoc />
        public override void Start(StepStartData data)
        {
            using (DebugFlowContext.CreateDebugContext(data.FlowTrackingID))
            {
                var trackingData = FlowEngine.GetFlowTrackingData(data.FlowTrackingID);
                // The rule gets the data of the flow's last state as its input pairs.
                var dataPair = trackingData.LastFlowStateData.ToDataPairs();
                object runRuleResult = RuleEngine.RunRule(RuleId, dataPair);
                // Only a boxed true completes the step; false, null or a non-boolean result never
                // reaches CompleteStep.
                if (runRuleResult is bool && (bool)runRuleResult)
                {
                    // The step completes with no output data along every path in OutcomePaths.
                    CompleteStep(data, trackingData, new DataPair[0], OutcomePaths);
                }
                else // make it gray
                {
                    // IsDebugging is nullable, and only a definite true leads to the shape change.
                    if (trackingData.GetTopTrackingData().IsDebugging().HasValue)
                    {
                        if (trackingData.GetTopTrackingData().IsDebugging().Value)
                        {
                            DebugFlow debugFlow = DebugDataStorage.FindFlowInstance(trackingData.GetTopTrackingData().DebuggingId);
                            // If the debug flow is not found, the null-conditional gives no step
                            // and the shape is left alone.
                            FlowStep currentStep = debugFlow?.GetStepById(this.FlowStep.Id);
                            if (currentStep != null)
                            {
                                // The settings are changed and then assigned back to the debug
                                // step; only the background color is replaced.
                                FlowStepShapeSettings updatedShape = currentStep.ShapeSettings;
                                updatedShape.ShapeSettings.BackgroundColor = new NorbeTix.UI.Utilities.DesignerColor { ColorName = "#696969" };
                                currentStep.ShapeSettings = updatedShape;
                            }
                        }
                    }
                }
            }
        }

        protected override void ResetName()
        {
            var rule = this.GetRule();
            if (rule != null)
            {
                // The expected name is built as flow name, step name and "Rule". It is stored only
                // when it differs, and only the entity_name column is updated.
                var correctRuleName = this.Flow.Name + " " + this.FlowStep.Name + " Rule";
                if (rule.EntityName != correctRuleName)
                {
                    rule.EntityName = correctRuleName;
                    this.orm.Store(rule, false, false, "entity_name");
                }
            }
        }

        private ElementRegistration GetRule()
        {
            // The check reads the RuleId property, not the field, so calling GetRule can create
            // the rule first; the fetch then uses the field that the getter has just set.
            if (string.IsNullOrEmpty(this.RuleId)) return null;
            return this.orm.Fetch(this.ruleId);
        }

        [WritableValue]
        private string ruleId;

        /// <summary>
        /// One ORM instance per step serves the rule fetches and the name update.
        /// </summary>
        ORM<ElementRegistration> orm = new ORM<ElementRegistration>();

        [PropertyClassification(0, "Rule", new[] { "Settings" })]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Rule }, typeof(ContinueToExecuteFlowControlRule), PickerActions.Edit)]
        public string RuleId
        {
            get
            {
                // Without a flow and step no id can be built, so null is returned and no rule is
                // created.
                if (this.Flow == null || this.FlowStep == null)
                {
                    return null;
                }

                // The id is rebuilt on every read, so a value given to the setter is replaced on
                // the next get. For example, flow "F1" with step "S2" gives "F1.S2.rule".
                var ruleFlowId = this.Flow.Id + "." + this.FlowStep.Id + ".rule";
                var existingRule = this.orm.Fetch(ruleFlowId);
                if (existingRule != null)
                {
                    ruleId = ruleFlowId;
                }
                else
                {
                    var ruleName = this.Flow.Name + " " + this.FlowStep.Name + " Rule";
                    Rule newRule = new Rule();
                    newRule.Name = ruleName;
                    newRule.SetRuleBehaviorType(typeof(ContinueToExecuteFlowControlRule));
                    ElementRegistration manualRuleFolder = new ElementRegistration
                    {
                        EntityFolderID = this.Flow.Source.EntityFolderID,
                        ComponentRegistrationId = ruleFlowId,
                        ElementAttribute = new ElementType[] { ElementType.Rule },
                        Hidden = true,
                    };
                    var existingRules = Folder.GetEntitiesInFolder<ElementRegistration>(manualRuleFolder.EntityFolderID);
                    var proposedName = ruleName;
                    var count = 1;
                    // Adds a number until the name is free: if "X Rule" and "X Rule-1" already
                    // exist in the folder, the name becomes "X Rule-2".
                    while (existingRules.FirstOrDefault(e => e.EntityName == proposedName) != null)
                    {
                        proposedName = ruleName + "-" + count.ToString();
                        count++;
                    }

                    manualRuleFolder.EntityName = proposedName;
                    // The registration is saved under the current user together with the new
                    // rule's written configuration.
                    ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), manualRuleFolder, newRule.Write());
                    ruleId = ruleFlowId;
                }

                return ruleId;
            }
            set
            {
                ruleId = value;
                OnPropertyChanged(nameof(RuleId));
            }
        }

        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            // Export includes the step's rule when one exists, and GetRule may create it first.
            ElementRegistration rule = GetRule();
            if (rule != null)
            {
                return new IORMEntity[] { rule };
            }
            return new IORMEntity[0];
        }
    }

    /// <summary>
    /// Behavior type given to the rules this step creates; its message tells the rule author that
    /// returning true lets the chain go on.
    /// </summary>
    public class ContinueToExecuteFlowControlRule : RuleChainFlowControlRule
    {
        public override string GetUserMessage(Rule r)
        {
            return "Return true to continue to execute this rule chain";
        }
    }
}
