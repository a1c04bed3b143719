/*
 * Splits an incoming collection into per-item or per-chunk results under a For Each outcome. Start
 * reads the Collection input and builds one ResultData per item in SingleItem mode, or per chunk
 * of OutputListSize items otherwise, then hands them all to the flow engine at once. An empty or
 * missing list either throws or yields a single Is Empty result, depending on FailIfListIsEmpty.
 * OutcomeScenarios and InputData describe the same names and shapes to the designer, and the
 * setters raise change events for these derived properties. Validation warns unless a linked flow
 * step follows.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.CoreSteps
{
    [EmbeddedElement]
    [Writable]
    [ValidationRules]
    [ShapeImageAndColorProvider(null, "flow step images|for_each.svg")]
    [AutoRegisterStep("Branch ForEach Step", "Collection", typeof(object), true, new String[] { "Flow Management" })]
    public class BranchForEachStep : BaseFlowAwareStep, IAsyncStep, IDataConsumer, IValidationSource, IAddedToFlow
    {

        #region Constants

        private const String OUTCOME_DONE = "For Each";
        private const String OUTCOME_EMPTY = "Is Empty";

        private const String OUTPUT_ITEM = "Item";

        private const String INPUT_COLLECTION = "Collection";

        #endregion

        [WritableValue]
        private DecisionsType type;

        [WritableValue]
        private bool failIfListIsEmpty = true;

        [WritableValue]
        private int listSize = 10;
        [WritableValue]
        private ForEachResultType resultType;
        
        public void Start(StepStartData data)
        {
            // An input that is not an IList comes through as null and takes the empty branch
            // below.
            IList list = data.Data[INPUT_COLLECTION] as IList;

            List<ResultData> resultDataList = new List<ResultData>();

            if (list != null && list.Count > 0)
            {
                // Buffer for the chunking mode; it stays empty in SingleItem mode.
                List<object> collectionOfObjects = new List<object>();
                foreach (object itemObject in list)
                {
                    // The mode does not change during the loop, so one mode applies to the whole
                    // list.
                    if (this.resultType == ForEachResultType.SingleItem)
                    {
                        var ouputDictionary = new Dictionary<String, object>();
                        ouputDictionary.Add(OUTPUT_ITEM, itemObject);
                        resultDataList.Add(new ResultData(OUTCOME_DONE, ouputDictionary));
                    }
                    else
                    {
                        collectionOfObjects.Add(itemObject);

                        // Example: five items with OutputListSize 2 emit [a,b] and [c,d] here,
                        // leaving [e] for the remainder check after the loop.
                        if (collectionOfObjects.Count == this.OutputListSize)
                        {
                            var ouputDictionary = new Dictionary<String, object>();
                            ouputDictionary.Add(OUTPUT_ITEM, collectionOfObjects.ToArray());
                            resultDataList.Add(new ResultData(OUTCOME_DONE, ouputDictionary));
                            // ToArray above already copied the items into the emitted array, so
                            // clearing the buffer for the next chunk leaves that result intact.
                            collectionOfObjects.Clear();
                        }
                    }
                }

                // Flushes a final partial chunk; in SingleItem mode the buffer is always empty, so
                // nothing is added.
                if (collectionOfObjects.Count > 0)
                {
                    var outputDictionary = new Dictionary<string, object>();
                    outputDictionary.Add(OUTPUT_ITEM, collectionOfObjects.ToArray());
                    resultDataList.Add(new ResultData(OUTCOME_DONE, outputDictionary));
                    collectionOfObjects.Clear();
                }
            }
            else
            {
                // Reached both for a null or non-list input and for a list with zero items.
                if (FailIfListIsEmpty)
                    throw new Exception("List is empty");
                
                resultDataList.Add(new ResultData(OUTCOME_EMPTY));
            }

            // All results are reported in one Done call, one per item or chunk, each under the For
            // Each outcome.
            FlowEngine.CurrentEngine.Done(data.FlowTrackingID, data.StepTrackingID, resultDataList.ToArray());
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> outcomeList = new List<OutcomeScenarioData>();
                
                // With no Type chosen, no outcomes are offered.
                if (this.Type != null)
                {
                    if (this.resultType == ForEachResultType.SingleItem)
                    {
                        outcomeList.Add(new OutcomeScenarioData(OUTCOME_DONE,
                                                                    new DataDescription(this.Type, OUTPUT_ITEM)));
                    }
                    else
                    {
                        // The chunking mode declares Item as a list of Type, matching the arrays
                        // Start emits.
                        outcomeList.Add(new OutcomeScenarioData(OUTCOME_DONE, 
                                                                    new DataDescription(this.Type, OUTPUT_ITEM, true, false, false)));
                    }

                    // Is Empty is only offered when an empty list does not throw, mirroring Start.
                    if (!FailIfListIsEmpty)
                        outcomeList.Add(new OutcomeScenarioData(OUTCOME_EMPTY));
                }
                
                return outcomeList.ToArray();
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                // The input collection is described as a list of the chosen Type; with no Type
                // there is no input.
                if (this.Type != null)
                    return new DataDescription[] { new DataDescription(Type, INPUT_COLLECTION, true, false, true) };

                return new DataDescription[0];
            }
        }

        [NullRule]
        [PropertyClassification(new String[] { "Collection" }, 0)]
        public DecisionsType Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
                OnPropertyChanged("Type");
                // InputData depends on Type, so its change is announced too.
                OnPropertyChanged("InputData");
            }
        }

        [PropertyClassification(new String[] { "Collection" }, "Fail If Empty", 1)]
        [PropertyHiddenByValue("Type", null, true)]
        public bool FailIfListIsEmpty
        {
            get
            {
                return this.failIfListIsEmpty;
            }
            set
            {
                this.failIfListIsEmpty = value;
                OnPropertyChanged("FailIfListIsEmpty");
            }
        }

        [PropertyHidden]
        [PropertyClassification(new [] { "Collection" }, 2)]
        public virtual ForEachResultType ResultType
        {
            get
            {
                return this.resultType;
            }
            set
            {
                // ResultType decides the shape of Item in OutcomeScenarios, so the derived
                // properties are announced as well.
                this.resultType = value;
                OnPropertyChanged("ResultType");
                OnPropertyChanged("InputData");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyClassification(new[] { "Collection" }, 3)]
        [PropertyHiddenByValue("ResultType", ForEachResultType.ListOfItems, false)]
        public int OutputListSize
        {
            get { return this.listSize; }
            set
            {
                // Clamps to at least one, so 0 or a negative value becomes 1 and Start's chunk
                // size check can always be met.
                if (value < 1)
                    value = 1;
                this.listSize = value;
                OnPropertyChanged("OutputListSize");
                OnPropertyChanged("InputData");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        public ValidationIssue[] GetValidationIssues()
        {
            if (this.Flow != null && this.FlowStep != null)
            {
                // Only the target of the first outbound connection is checked.
                if(this.Flow.GetOutboundConnectionsFromStep(FlowStep) != null)
                {
                    StepConnection[] connections = this.Flow.GetOutboundConnectionsFromStep(FlowStep);
                    if (connections.Length >  0)
                    {
                        if (!(connections[0].ToStep.WrappedStep is BaseLinkedFlowStep))
                        {
                            return new[]
                           {
                                new ValidationIssue(this, "A Linked Flow Step must follow the Branch For Each", "After a branch for each, the next step must be a linked flow step to prevent the possibility of data crossover.  The right pattern to create data seperation is to put all processing of the branch in a linked flow.", BreakLevel.Warning)
                            };
                        }
                    }
                }
            }
            
            return new ValidationIssue[0];
        }

        public void AddedToFlow()
        {
            // Marks the FlowStep so its links show only on hover.
            if (this.FlowStep != null)
                this.FlowStep.OnlyShowLinksOnHover = true;
        }

        public void RemovedFromFlow()
        {}
    }
}
