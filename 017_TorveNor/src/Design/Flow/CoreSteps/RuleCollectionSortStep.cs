/*
 * Sorts an input collection inside a flow by running a hidden rule for each pair of items.
 * CreateRule registers and saves that rule with the sort behaviour and an outcome-typed result.
 * Run then reads the input, optionally gathers the flow's latest state as extra rule inputs, and
 * hands a RuleComparer to Array.Sort. The comparer turns each rule outcome into -1, 0 or 1, and
 * the sorted array is returned under the inherited output name and path.
 */
namespace TorveNor.Design.Flow.CoreSteps
{
    using TorveNor.Design.Flow.Service.Debugging.DebugData;
    using TorveNor.Design.Flow.Mapping;
    using TorveNor.Design.Flow.StepImplementations;
    using TorveNor.Design.ConfigurationStorage;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Properties;
    using TorveNor.ServiceLayer;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;
    using TorveNor.ServiceLayer.Services.ContextData;
    using TorveNor.ServiceLayer.Utilities;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    [AutoRegisterStep("Rule Collection Sort Step", "Input Collection", typeof(object), true, new string[] { "Data", "List" })]
    [ShapeImageAndColorProvider(null, "flow step images|sort.svg")]
    [Writable]
    public class RuleCollectionSortStep : BaseRuleCollectionSortFilterStep, IExposeAllFlowData
    {
        // Adapts the sort rule to IComparer. Each comparison is a full rule run, so sorting n
        // items runs the rule on the order of n log n times.
        private class RuleComparer : IComparer
        {
            private string ruleId;
            
            private DataPair[] initialData;

            public RuleComparer(string ruleId, DataPair[] initialData)
            {
                this.ruleId = ruleId;
                this.initialData = initialData;
            }

            public int Compare(object x, object y)
            {
                // The pair goes first, then the flow data, so the rule sees x as First Entity and
                // y as Second Entity. Run has already removed flow values with those names.
                object outcome = RuleEngine.RunRule(ruleId, new[] { new DataPair(FIRST_ENTITY_NAME, x), new DataPair(SECOND_ENTITY_NAME, y) }.Concat(initialData).ToArray());
                
                if (outcome is RuleCollectionSortOutcome)
                {
                    switch ((RuleCollectionSortOutcome)outcome)
                    {
                        case RuleCollectionSortOutcome.FirstAndSecondSortSame:
                            return 0;

                        case RuleCollectionSortOutcome.FirstEntitySortsFirst:
                            return -1;

                        case RuleCollectionSortOutcome.SecondEntitySortsFirst:
                            return 1;
                    }
                }
                
                // Any result that is not a RuleCollectionSortOutcome, including null, counts as
                // equal, as does an enum value with no case above. Array.Sort is not stable, so
                // such pairs end up in no defined order.
                return 0;
            }
        }

        public const string FIRST_ENTITY_NAME = "First Entity";
        
        public const string SECOND_ENTITY_NAME = "Second Entity";

        // Defaults to true, so flow data is passed to the rule unless it is switched off under the
        // Inputs property group.
        [WritableValue]
        bool exposeAllFlowData = true;

        protected override void CreateRule()
        {
            // Example: flow Orders with step Sort gives the name Orders_Sort_Rule. The id key
            // passed next joins the flow id and step id with a dot.
            string ruleName = this.Flow.Name + "_" + this.FlowStep.Name + "_Rule";

            this.RuleId = ConfigurationStorageService.Instance.CreateRuleWithId(UserContextHolder.GetCurrent(), this.Flow.Id + "." + this.FlowStep.Id, this.FlowStep.Flow.FolderId, ruleName);

            var sortRuleReg = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), this.RuleId, false);

            // Stops before any configuration is written if the registration cannot be read back.
            if (sortRuleReg == null)
            {
                throw new LoggedException(String.Format("Rule '{0}' was not created", ruleName));
            }

            sortRuleReg.Hidden = true;

            // Stored configuration is reused when there is some, so running this again keeps the
            // rule's existing content and resets only its behaviour, type and output type.
            Rule filterRule = sortRuleReg.HasConfiguratonData ? sortRuleReg.CreateObject<Rule>() : new Rule();
            
            filterRule.SetRuleBehaviorType(typeof(CollectionSortRuleBehavior));
            filterRule.RuleType = RuleType.DataReturnRule;
            // Forces the rule's output to the outcome enum that RuleComparer checks for.
            filterRule.OverrideOutputType = new QuameVex(typeof(RuleCollectionSortOutcome));
            
            ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), sortRuleReg, ObjectGraphSerializer.Serialize(filterRule));
        }

        public override ResultData Run(StepStartData data)
        {
            // A non-enumerable input gives null here, which OfType below rejects with an
            // ArgumentNullException.
            IEnumerable inputArray = data.Data[BaseRuleCollectionSortFilterStep.INPUT_NAME] as IEnumerable;

            DataPair[] initialData;
            
            if (ExposeAllFlowData)
            {
                // Uses the flow's last recorded state as extra rule inputs. The ?? supplies an
                // empty set when ToDataPairs returns null.
                initialData = FlowEngine.GetFlowTrackingData(data.FlowTrackingID).LastFlowStateData.ToDataPairs() ?? new DataPair[0];
            }
            else
            {
                initialData = new DataPair[0];
            }
            
            List<DataPair> filteredInitialData = initialData.ToList();
            
            // Drops flow values that share the two entity names, so they cannot clash with the
            // pair that each comparison adds.
            filteredInitialData.RemoveAll(d => d.Name == FIRST_ENTITY_NAME || d.Name == SECOND_ENTITY_NAME);
            
            // OfType skips null items, so nulls in the input are absent from the output. Copying
            // to an array lets Array.Sort work in place.
            var array = inputArray.OfType<object>().ToArray();

            // Every rule run made during the sort happens inside one debug context tied to this
            // flow tracking id.
            using (DebugFlowContext.CreateDebugContext(data.FlowTrackingID, false))
            {
                Array.Sort(array, new RuleComparer(RuleId, filteredInitialData.ToArray()));
            }

            Dictionary<string, object> dict = new Dictionary<string, object>();

            dict.Add(RuleCollectionSortStep.OUTPUT_NAME, array);

            return new ResultData(BaseRuleCollectionSortFilterStep.OUTPUT_PATH, dict);
        }

        [PropertyClassification(new[] { "Inputs" }, "Expose Flow Data", 0)]
        public bool ExposeAllFlowData
        {
            get { return this.exposeAllFlowData; }
            set { this.exposeAllFlowData = value; }
        }
    }
}
