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

    [ShapeImageAndColorProvider(null, "flow step images|list.svg")]
    [Writable]
    public class RuleCollectionFilterStep : BaseRuleCollectionSortFilterStep, IExposeAllFlowData
    {
        /// <summary>
        /// The name under which the filter rule sees each item.
        /// </summary>
        public const string ENTITY_NAME = "Entity";

        [WritableValue]
        bool exposeAllFlowData = true;

        // The rule id is derived from the flow id and step id, for example "F1.S7", so each filter
        // step owns exactly one hidden rule.
        protected override void CreateRule()
        {
            string ruleName = this.Flow.Name + "_" + this.FlowStep.Name + "_Rule";

            this.RuleId = ConfigurationStorageService.Instance.CreateRuleWithId(UserContextHolder.GetCurrent(), this.Flow.Id + "." + this.FlowStep.Id, this.FlowStep.Flow.FolderId, ruleName);

            var filterRuleReg = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), this.RuleId, false);

            if (filterRuleReg == null)
            {
                throw new LoggedException(String.Format("Rule '{0}' was not created", ruleName));
            }

            filterRuleReg.Hidden = true;

            // Existing rule configuration is reused when present, so re-creating the rule keeps
            // what the user built while forcing the behavior and output type.
            Rule filterRule = filterRuleReg.HasConfiguratonData ? filterRuleReg.CreateObject<Rule>() : new Rule();

            filterRule.SetRuleBehaviorType(typeof(CollectionFilterRuleBehavior));
            filterRule.RuleType = RuleType.DataReturnRule;
            // The rule answers, for each item, whether the item is kept.
            filterRule.OverrideOutputType = new QuameVex(typeof(bool));

            ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), filterRuleReg, ObjectGraphSerializer.Serialize(filterRule));
        }

        /// <summary>
        /// Keeps, in their order, the items for which the rule returns true. Null items are
        /// dropped.
        /// </summary>
        public override ResultData Run(StepStartData data)
        {
            IEnumerable inputArray = data.Data[BaseRuleCollectionSortFilterStep.INPUT_NAME] as IEnumerable;

            DataPair[] initialData;

            if (ExposeAllFlowData)
            {
                initialData = FlowEngine.GetFlowTrackingData(data.FlowTrackingID).LastFlowStateData.ToDataPairs() ?? new DataPair[0];
            }
            else
            {
                initialData = new DataPair[0];
            }

            // The item is passed under ENTITY_NAME ahead of the flow data, so a flow value of that
            // name cannot shadow it.
            DataPair[] filteredInitialData = initialData.Where(d => d.Name != ENTITY_NAME).ToArray();

            List<object> kept = new List<object>();
            using (DebugFlowContext.CreateDebugContext(data.FlowTrackingID, false))
            {
                foreach (object item in inputArray.OfType<object>())
                {
                    object outcome = RuleEngine.RunRule(RuleId, new[] { new DataPair(ENTITY_NAME, item) }.Concat(filteredInitialData).ToArray());
                    if (outcome is bool && (bool)outcome)
                    {
                        kept.Add(item);
                    }
                }
            }

            Dictionary<string, object> dict = new Dictionary<string, object>();

            dict.Add(OUTPUT_NAME, kept.ToArray());

            return new ResultData(OUTPUT_PATH, dict);
        }

        [PropertyClassification(new[] { "Inputs" }, "Expose Flow Data", 0)]
        public virtual bool ExposeAllFlowData
        {
            get { return this.exposeAllFlowData; }
            set { this.exposeAllFlowData = value; }
        }
    }
}
