/*
 * Rule step for simple flows that evaluates a hidden rule kept per flow step and routes to a True
 * or False outcome. The rule id is derived from the flow and step ids. Reading RuleId creates and
 * saves a hidden registration holding a SimpleRuleBehavior rule if none exists yet. At run time
 * the rule is evaluated on the flow's last state data, and export includes the registration when
 * it is found.
 */
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow
{
    [Writable]
    public class SimpleRuleStep : BaseFlowAwareStep, ISyncStep, IExportable
    {
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get { return new OutcomeScenarioData[] {new OutcomeScenarioData("True"), new OutcomeScenarioData("False")}; }
        }

        private static ORM<ElementRegistration> orm = new ORM<ElementRegistration>();

        /// <summary>
        /// A per-instance lock that guards creation only within this step object.
        /// </summary>
        private object lockObject = new object();
        
        public string RuleId
        {
            get
            {
                // Without a flow no id can be derived, so null is returned and nothing is created.
                if (Flow == null) return null;

                string ruleId = GetRuleId();

                ElementRegistration fetched = orm.Fetch(ruleId);

                if (fetched == null)
                {
                    lock (lockObject)
                    {
                        // One more null check here in case multiple threads are trying this at the same time
                        fetched = orm.Fetch(ruleId);

                        if (fetched == null)
                        {
                            // The new registration is hidden, named after the rule id and placed
                            // in the flow's folder. It is saved together with a rule that uses
                            // SimpleRuleBehavior.
                            fetched = new ElementRegistration();
                            fetched.Hidden = true;
                            fetched.Name = "SimpleRule [" + ruleId + "]";
                            fetched.EntityFolderID = Flow.Source.EntityFolderID;
                            fetched.ComponentRegistrationId = ruleId;
                            fetched.ElementAttribute = new[] { ElementType.Rule };
                            Rule newRule = new Rule();
                            newRule.Id = ruleId;
                            newRule.SetRuleBehaviorType(typeof(SimpleRuleBehavior));
                            ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), fetched, WritableHelper.Write(newRule));
                        }
                    }
                }

                return ruleId;
            }
            // Assignments are ignored, because the id always comes from GetRuleId.
            set { }
        }

        private string GetRuleId()
        {
            // For example, flow F and step S give "F.S.simplerule", which SimpleRuleBehavior
            // splits back into F and S.
            return Flow.Id + '.' + FlowStep.Id + ".simplerule";
        }

        public ResultData Run(StepStartData data)
        {
            // A debug context is opened for this flow tracking id and disposed when the run ends.
            using (var DebugFlowContext = Service.Debugging.DebugData.DebugFlowContext.CreateDebugContext(data.FlowTrackingID))
            {

                object ruleResult = RuleEngine.RunRule(GetRuleId(), FlowEngine.GetFlowTrackingData(data.FlowTrackingID).LastFlowStateData.ToDataPairs());

                // Any non-boolean result, including null, is treated as False.
                if (!(ruleResult is bool))
                {
                    return new ResultData("False");
                }

                return (bool) ruleResult ? new ResultData("True") : new ResultData("False");
            }
        }

        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            var ruleId = GetRuleId();
            // Only the rule's registration is exported, and nothing at all when it is not found.
            var er = orm.Fetch(ruleId);
            if (er == null)
            {
                return new IORMEntity[0];
            }

            return new IORMEntity[] {er};
        }
    }
}
