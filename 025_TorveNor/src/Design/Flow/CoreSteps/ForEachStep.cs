/*
 * Walks a list across repeated runs of the same step, emitting one item, or one chunk of up to
 * OutputListSize items, per run. The position lives in a ForEachStepData record stored in the
 * step's run data under step id plus flow tracking id, so each re-entry continues after the
 * previous emission. An emitting run takes Next, or First/Last when enabled, with "Item" and "Item
 * Index". Done comes when nothing is left and clears the record. Type, set by hand or inferred
 * from a select-value mapping on "Collection", shapes InputData and OutcomeScenarios.
 * ChunkingForEachStep is this step defaulted to chunked output.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Utilities.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.CoreSteps
{
    [EmbeddedElement]
    [Writable]
    [ValidationRules]
    [AutoRegisterStep("ForEach Step", "Collection", typeof(object), true, "Flow Management")]
    public class ForEachStep : BaseFlowAwareStep, ISyncStep, IDataConsumer, IDefaultInputMappingStep, IStepWithDefaultEditor, IStepWithDefaultHtmlEditor, IStepWithAnchorData, ICloneDataStep
    {
        private const string OUTCOME_DONE = "Done";
        private const string OUTCOME_NEXT = "Next";
        private const string OUTCOME_FIRST = "First";
        private const string OUTCOME_LAST = "Last";

        private const string OUTPUT_ITEM = "Item";

        /// <summary>
        /// Chunk size used in list mode. The OutputListSize setter keeps it at least 1.
        /// </summary>
        [WritableValue]
        private int listSize = 10;

        /// <summary>
        /// When set, null elements are passed over instead of emitted, in both modes.
        /// </summary>
        [WritableValue]
        private bool skipNullObjectsInList = false;

        [WritableValue]
        private bool showFirstPath = false;

        [WritableValue]
        private bool showLastPath = false;

        [PropertyClassification(100, "ListType", new string[] { "Step Information" })]
        [Design.Properties.Attributes.ReadonlyEditor]
        public string ListTypeName
        {
            get
            {
                // Display-only; the setter discards any assignment.
                return type == null ? "[no type specified]" : type.GetTypeName();
            }
            set
            {
                // read only
            }
        }

        [PropertyClassification(101, "Skip Null Items in List", new string[] { "Advanced" })]
        public bool SkipNulls
        {
            get { return skipNullObjectsInList; }
            set { skipNullObjectsInList = value; }
        }

        [PropertyClassification(1, "Add Outcome for First Item", new string[] { "Outcomes" })]
        public bool ShowFirstPath
        {
            get { return showFirstPath; }
            set { showFirstPath = value; }
        }

        [PropertyClassification(1, "Add Outcome for Last Item", new string[] { "Outcomes" })]
        public bool ShowLastPath
        {
            get { return showLastPath; }
            set { showLastPath = value; }
        }

        public ResultData Run(StepStartData data)
        {
            // Anything that is not an IList, including a missing input, ends at Done without
            // reading or writing a position.
            if (!(data.Data[INPUT_COLLECTION] is IList collection))
                return new ResultData(OUTCOME_DONE);
            if (collection.Count == 0)
                return new ResultData(OUTCOME_DONE);

            var trackingData = FlowEngine.GetFlowTrackingData(data.FlowTrackingID);
            int index;

            var runData = trackingData.GetFlowStepRunData(data.StepTrackingID, false);
            // Combining step id and flow tracking id keeps the positions of separate flow runs
            // apart.
            string stepSuffix = FlowStep.Id + data.FlowTrackingID;
            // The step run's own record is preferred. The top-level tracking data is consulted
            // only when that record is absent.
            var dataAtStart = runData.FlowDataAtStepStart.ContainsKey(stepSuffix) ? runData.FlowDataAtStepStart[stepSuffix] : null;
            if (dataAtStart == null)
            {
                dataAtStart = trackingData.GetTopTrackingData().GetExecutionData(stepSuffix);
            }
            object outputData = null;
            var bDone = true;
            // No record means this is the first run, so iteration starts at position 0.
            if (dataAtStart == null)
            {
                index = 0;
                if (resultType == ForEachResultType.SingleItem)
                {
                    if (!skipNullObjectsInList)
                    {
                        // Without skipping, the first element is emitted even when it is null.
                        outputData = collection[index];
                        bDone = false;
                    }
                    else
                    {
                        // Advances to the first non-null element: for [null, null, "a"], index
                        // ends at 2 with "a". If every element is null, outputData stays null,
                        // bDone stays true, and the run ends at Done.
                        while (outputData == null && index < collection.Count)
                        {
                            outputData = collection[index];
                            if (outputData == null)
                            {
                                index++;
                            }
                        }
                        if (outputData != null)
                        {
                            bDone = false;
                        }
                    }
                }
                else
                {
                    // Gathers up to OutputListSize elements. The break comes before the increment,
                    // so index ends on the last gathered position. With size 3 over [a, b, c, d,
                    // e], the chunk is a, b, c and index is 2.
                    List<object> results = new List<object>();
                    while (index < collection.Count)
                    {
                        if (collection[index] != null || !skipNullObjectsInList)
                        {
                            results.Add(collection[index]);
                            bDone = false;
                        }
                        if (results.Count == OutputListSize)
                        {
                            break;
                        }
                        index++;
                    }
                    outputData = results.ToArray();
                }
                // Saved so the next run resumes after index.
                runData.FlowDataAtStepStart[stepSuffix] = new ForEachStepData() { Count = collection.Count, Index = index };
            }
            else
            {
                var forEachData = (ForEachStepData)dataAtStart;
                // Works on a copy, so the stored record changes only through the assignment after
                // the branch.
                forEachData = (ForEachStepData)forEachData.CloneData();
                // update back from context right away
                forEachData.Index++;
                if (forEachData.Index < collection.Count)
                {
                    if (resultType == ForEachResultType.SingleItem)
                    {
                        if (!skipNullObjectsInList)
                        {
                            outputData = collection[forEachData.Index];
                            bDone = false;
                        }
                        else
                        {
                            while (outputData == null && forEachData.Index < collection.Count)
                            {
                                outputData = collection[forEachData.Index];
                                if (outputData == null)
                                {
                                    forEachData.Index++;
                                }
                            }
                            if (outputData != null)
                            {
                                bDone = false;
                            }
                        }
                    }
                    else
                    {
                        List<object> results = new List<object>();
                        // Continuing the size-3 example, the second run starts at 3, gathers d and
                        // e, and leaves the loop without a break at index 5, the list count.
                        while (forEachData.Index < collection.Count)
                        {
                            if (collection[forEachData.Index] != null || !skipNullObjectsInList)
                            {
                                results.Add(collection[forEachData.Index]);
                                bDone = false;
                            }
                            if (results.Count == OutputListSize)
                            {
                                break;
                            }
                            forEachData.Index++;
                        }
                        outputData = results.ToArray();
                    }
                }
                // Reported as Item Index: the position of the single item, or the end position of
                // the chunk.
                index = forEachData.Index;
                runData.FlowDataAtStepStart[stepSuffix] = forEachData;
            }

            if (collection != null && !bDone)
            {
                string outcome = OUTCOME_NEXT;
                // First requires position 0, so a list whose leading nulls are skipped never takes
                // it.
                if (index == 0 && showFirstPath)
                {
                    outcome = OUTCOME_FIRST;
                }
                // Last is checked after First and wins, so a one-element list with both enabled
                // takes Last. A chunk that runs to the end, index 5 of 5 above, also counts as
                // last.
                if (showLastPath && (index + 1) >= collection.Count)// index is zero based
                {
                    outcome = OUTCOME_LAST;
                }

                return new ResultData(outcome, new KeyValuePair<string, object>(OUTPUT_ITEM, outputData), new KeyValuePair<String, object>("Item Index", index));
            }

            try
            {
                // Clears the stored position. A failed removal is ignored so the step still
                // reports Done.
                runData.FlowDataAtStepStart.Remove(stepSuffix);
            }
            catch { }
            return new ResultData(OUTCOME_DONE);
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> result = new List<OutcomeScenarioData>();

                // Item Index is described on every emitting outcome, even when no type is known.
                DataDescription indexData = new DataDescription(typeof(Int32), "Item Index");
                if (Type != null)
                {
                    String typeName = Type.GetTypeName();
                    if (!string.IsNullOrWhiteSpace(typeName))
                    {
                        DataDescription[] outputData = null;
                        if (ResultType == ForEachResultType.SingleItem)
                        {
                            outputData = new DataDescription[] { new DataDescription(Type, OUTPUT_ITEM), indexData };
                        }
                        else
                        {
                            // In chunked mode, Item is described with different flags from
                            // single-item mode, since Run emits an array here.
                            outputData = new DataDescription[] { new DataDescription(Type, OUTPUT_ITEM, true, false, false), indexData };
                        }
                        result.Add(new OutcomeScenarioData(OUTCOME_NEXT, outputData));
                        if (ShowFirstPath)
                        {
                            result.Add(new OutcomeScenarioData(OUTCOME_FIRST, outputData));
                        }
                        if (ShowLastPath)
                        {
                            result.Add(new OutcomeScenarioData(OUTCOME_LAST, outputData));
                        }
                    }
                    else
                    {
                        // A blank type name clears Type through its setter, so reading this
                        // property can raise change notifications.
                        Type = null;// can't really set backup to no type
                    }
                }
                // Without a usable type, only Next is offered, carrying just the index.
                if (result.Count == 0)
                {
                    result.Add(new OutcomeScenarioData(OUTCOME_NEXT, new DataDescription[] { indexData }));
                }
                // Done is always the last outcome and carries no data.
                result.Add(new OutcomeScenarioData(OUTCOME_DONE));
                return result.ToArray();
            }
        }

        internal const string INPUT_COLLECTION = "Collection";
        public DataDescription[] InputData
        {
            get
            {
                // Collection is typed by Type, falling back to object until a type is known.
                if (Type != null)
                    return new DataDescription[] { new DataDescription(Type, INPUT_COLLECTION, true, false, true) };
                else
                    return new DataDescription[] { new DataDescription(new QuameVex(typeof(Object)), INPUT_COLLECTION, true, false, true) };
            }
        }

        [NullRule]
        [PropertyClassification(new string[] { "Data" }, 0)]
        public DecisionsType Type
        {
            get { return type; }
            set
            {
                // Input and outcome descriptions derive from Type, so both are re-announced.
                type = value;
                OnPropertyChanged("Type");
                OnPropertyChanged("InputData");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [WritableValue]
        private ForEachResultType resultType;

        [PropertyHidden]
        [PropertyClassification(new String[] { "Data" }, 1)]
        public virtual ForEachResultType ResultType
        {
            get { return resultType; }
            set
            {
                resultType = value;
                OnPropertyChanged("ResultType");
                OnPropertyChanged("InputData");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyHiddenByValue("ResultType", ForEachResultType.ListOfItems, false)]
        [PropertyClassification(new string[] { "Data" }, 2)]
        public int OutputListSize
        {
            get { return listSize; }
            set
            {
                // Values below 1 become 1, so 0 gives chunks of one item. This keeps the size
                // check in Run reachable.
                if (value < 1)
                    value = 1;
                listSize = value;
                OnPropertyChanged("OutputListSize");
                OnPropertyChanged("InputData");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [WritableValue]
        DecisionsType type;

        #region IFlowAwareInputMappingChanged Members

        /// <summary>
        /// Infers the type now and, for select-value mappings, again on each later property change
        /// of that mapping. Every call adds another handler.
        /// </summary>
        public void MappingAdded(IInputMapping mapping)
        {
            UpdateListType(mapping);

            if (mapping is SelectValueInputMapping)
            {
                (mapping as SelectValueInputMapping).PropertyChanged += delegate
                {
                    UpdateListType(mapping);
                };
            }
        }

        public void UpdateListType(IInputMapping mapping)
        {
            // Only a select-value mapping that feeds the Collection input and has a non-empty path
            // is considered.
            if (mapping is SelectValueInputMapping &&
                mapping.InputDataName == INPUT_COLLECTION)
            {
                if (string.IsNullOrEmpty((mapping as SelectValueInputMapping).DataPath))
                    return;

                // fancy helper that returns the read and outputs
                DataDescription[] descriptions = FlowStep.GetDataDescriptionsForStep(DataDescriptionType.Read, false, true, true);
                if (descriptions != null && descriptions.Length > 0)
                {
                    // Resolves the mapped path among the descriptions readable at this step. When
                    // it is found, the mapping's explicit type name is cleared and the step adopts
                    // that description's Type.
                    DataDescription data = DataUtilities.GetDataDescription(descriptions, (mapping as SelectValueInputMapping).DataPath, DataDescriptionType.Read);
                    if (data != null)
                    {
                        mapping.InputDataTypeName = null;
                        this.Type = data.Type;
                    }
                }
            }
        }

        public void MappingRemoved(IInputMapping mapping)
        {
        }

        public IInputMapping[] DefaultInputs
        {
            get
            {
                // A select-value mapping on Collection, whose path, once set, UpdateListType uses
                // to infer the list type.
                return new IInputMapping[] {
                    new SelectValueInputMapping(){
                        InputDataName = INPUT_COLLECTION
                    }
                };
            }
        }
        #endregion

        #region IStepWithDefaultEditor Members

        public string DefaultEditorClass
        {
            get
            {
                // The default editor is offered only while no type is set; once typed, the empty
                // string is returned.
                return type != null ? string.Empty : "Silverdark.Designers.Flows.Editors.ForEachDefaultEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
            }
        }

        public DataPair[] GetDefaultEditorData()
        {
            return new DataPair[0];
        }
        #endregion



        #region IStepWithDefaultHtmlEditor Members

        public string DefaultHtmlEditorClass
        {
            get { return "$DP.Designers.Flows.ForEachDefaultEditor"; }
        }

        public ServiceLayer.Services.ContextData.DataPair[] GetDefaultHtmlEditorData()
        {
            return null; 
        }

        #endregion

        #region IStepWithAnchorData Members

        [PropertyHidden]
        public string AnchorDataName
        {
            // Points at the Collection input.
            get { return INPUT_COLLECTION; }
        }

        #endregion

    }


    /// <summary>
    /// Resume record for one run of a ForEachStep. Index is the last emitted position, and Count is
    /// the list length when iteration began.
    /// </summary>
    [Writable]
    internal class ForEachStepData : ICloneableData
    {
        [WritableValue]
        public int Index { get; set; }

        [WritableValue]
        public int Count { get; set; }

        /// <summary>
        /// Copies both values so Run can change the clone without touching the stored record.
        /// </summary>
        public object CloneData()
        {
            return new ForEachStepData() { Count = this.Count, Index = this.Index };
        }
    }

    [EmbeddedElement]
    [Writable]
    [ValidationRules]
    [TorveNor.Design.Flow.StepImplementations.ShapeImageAndColorProvider(null, "flow step images|for_each.svg")]
    [AutoRegisterStep("ForEach Step (Chunking)", "Collection", typeof(object), true, "Flow Management")]
    public class ChunkingForEachStep : ForEachStep
    {
        public ChunkingForEachStep() : base()
        {
            // Starts in list mode, so each run emits a chunk.
            ResultType = ForEachResultType.ListOfItems;
        }

        /// <summary>
        /// Re-declared with only the Data classification, without the base's PropertyHidden. Reads
        /// and writes go straight to the base property.
        /// </summary>
        [PropertyClassification(new String[] { "Data" }, 1)]
        public override ForEachResultType ResultType 
        {
            get => base.ResultType;
            set => base.ResultType = value;
        }
    }
}
