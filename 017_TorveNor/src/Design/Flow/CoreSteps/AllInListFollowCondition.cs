/*
 * Decides whether every item of the input collection survives the base step's rule filter, and
 * yields a single boolean on one outcome path. Run first counts the input. It then runs the base
 * step on the same start data and compares that count with the length of the array the base step
 * returns under OUTPUT_NAME. Counting reads ICollection.Count when the input offers it and
 * otherwise walks the enumerator.
 */
using System;
using System.Collections.Generic;
using TorveNor.Utilities.validation;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Flow;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.CoreSteps
{
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|list.svg")]
    [AutoRegisterStep("Evaluate All In List", "Input Collection", typeof(object), true, "Data", "List")]
    public class AllInListFollowCondition : RuleCollectionFilterStep, IExposeAllFlowData
    {
        /// <summary>
        /// Persisted backing value for ExposeAllFlowData; a new step starts with it switched on.
        /// </summary>
        [WritableValue]
        bool exposeAllFlowData = true;

        [PropertyClassification(new string[] { "Inputs" }, "Expose Flow Data", 0)]
        public override bool ExposeAllFlowData
        {
            get
            {
                return this.exposeAllFlowData;
            }
            set
            {
                this.exposeAllFlowData = value;
            }
        }

        /// <summary>
        /// A new array is built on each read, describing one outcome at OUTPUT_PATH that carries a
        /// bool named OUTPUT_NAME.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData(OUTPUT_PATH,
                    new DataDescription(new QuameVex(typeof(bool)), OUTPUT_NAME)
                    )
                };
            }
        }

        /// <summary>
        /// The result is true only when the counts are equal. For example, 5 inputs with 5 items in
        /// the base output gives true, and 5 with 3 gives false. An empty input with an empty base
        /// output gives 0 == 0, so true.
        /// </summary>
        public override ResultData Run(StepStartData data)
        {
            bool allMatch = false;
            // Reading the input as a non-generic IEnumerable lets arrays and lists alike through;
            // any other value becomes null.
            var source = data.Data[INPUT_NAME] as System.Collections.IEnumerable;

            int inputCount = CountSource(source);

            // If the base output under OUTPUT_NAME is not an Array, the cast gives null and
            // reading Length throws.
            if ((base.Run(data)[OUTPUT_NAME] as Array).Length == inputCount)
                allMatch = true;

            // The result dictionary holds only the boolean, keyed by OUTPUT_NAME.
            Dictionary<String, Object> outputResult = new Dictionary<String, Object>();
            outputResult.Add(OUTPUT_NAME, allMatch);

            return new ResultData(OUTPUT_PATH, outputResult);
        }

        /// <summary>
        /// Optimized counting of source
        /// </summary>
        /// <param name="source">The source data that will be filtered</param>
        /// <returns></returns>
        private int CountSource(System.Collections.IEnumerable source)
        {
            //does collection interface exist - can we just get count?
            System.Collections.ICollection collectionSource = source as System.Collections.ICollection;
            // Arrays and lists implement ICollection, so their count comes without enumerating.
            if (collectionSource != null)
            {
                return collectionSource.Count;
            }
            else
            {
                // The fallback counts MoveNext successes in one pass, so a lazily produced
                // sequence is run through once here, apart from whatever the base step reads.
                int inputCount = 0;
                System.Collections.IEnumerator enumerator = source.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    inputCount++;
                }
                return inputCount;
            }
        }
    }
}
