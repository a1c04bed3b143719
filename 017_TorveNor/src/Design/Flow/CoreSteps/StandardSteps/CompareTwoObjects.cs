using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|rule.svg")]
    [AutoRegisterStep("Compare Two Objects", new[] { "Data" })]
    public class CompareTwoObjects : BaseFlowAwareStep, ISyncStep, TorveNor.Design.Flow.Mapping.IDataConsumer
    {
        private const string PATH_OBJ_1_NULL = "Item 1 is Null";
        private const string PATH_OBJ_2_NULL = "Item 2 is Null";
        private const string PATH_DONE = "Done";

        private const string IN_OBJ1 = "Item 1";
        private const string IN_OBJ2 = "Item 2";
        private const string IN_IGNORE_PROPS = "Property Names to Ignore";
        private const string OUT_DATA_PAIRS = "Results";

        // Item 1 is checked first, so when both items are null the "Item 1 is Null" path is taken.
        public ResultData Run(StepStartData data)
        {
            var item1 = data[IN_OBJ1];
            var item2 = data[IN_OBJ2];

            if (item1 == null)
                return new ResultData(PATH_OBJ_1_NULL);
            if (item2 == null)
                return new ResultData(PATH_OBJ_2_NULL);

            var diffPairs = new List<DataPair>();

            // Only the public non-indexed properties of Item 1's runtime type are listed, and each one is read
            // from Item 2 through the same PropertyInfo.
            foreach (var property in item1.GetType().GetProperties())
            {
                if (property.GetIndexParameters().Length > 0)
                    continue;

                var val1 = property.GetValue(item1);
                var val2 = property.GetValue(item2);

                // A null on one side only counts as a difference, and a property that is null in
                // both items is not listed. Otherwise Equals decides, which for a reference type
                // without an override compares identity.
                if (!object.Equals(val1, val2))
                {
                    // The value reads "first -> second", e.g. "3 -> 5". A null prints as empty
                    // text, giving "3 -> ".
                    diffPairs.Add(new DataPair(property.Name, $"{val1} -> {val2}"));
                }
            }

            return new ResultData(PATH_DONE, new KeyValuePair<string, object>(OUT_DATA_PAIRS, diffPairs.ToArray()));
        }

        public DataDescription[] InputData => new[]
        {
            new DataDescription(typeof(object), IN_OBJ1),
            new DataDescription(typeof(object), IN_OBJ2)
        };

        public override OutcomeScenarioData[] OutcomeScenarios => new[]
        {
            new OutcomeScenarioData(PATH_OBJ_1_NULL),
            new OutcomeScenarioData(PATH_OBJ_2_NULL),
            new OutcomeScenarioData(PATH_DONE,
                new DataDescription(typeof(DataPair), OUT_DATA_PAIRS, true)
            ),
        };
    }

}
