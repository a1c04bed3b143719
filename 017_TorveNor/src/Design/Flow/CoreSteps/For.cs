/*
 * Splits an input list into groups of items that share the value of one chosen property and
 * returns one group per run, then the Done outcome. Run reads the Collection input and groups it
 * by reflection on the selected type's native type. It saves the current index under a key built
 * from the step id and flow tracking id, so each later run advances by one group. At design time
 * the selected Type shapes the input and outcome descriptions. Changing Type clears the input
 * mapping, while mapping a value to the Collection input sets the type from that value's
 * description.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.CoreSteps
{
    [Writable]
    [ValidationRules]
    [ShapeImageAndColorProvider(null, "flow step images|for_each.svg")]
    [AutoRegisterStep("ForEach In Group Step", "Collection", typeof(object), true, new string[] { "Flow Management", "Iteration" })]
    public class ForEachInGroupStep : BaseFlowAwareStep, ISyncStep, IStep, IDataProducer, IFlowEntity, IDataConsumer, IFlowAwareInputMappingChanged, IFlowAwareStep, IDefaultInputMappingStep, IStepWithAnchorData, ICloneDataStep
    {
        #region inputs/outputs
        // Run returns the same names that OutcomeScenarios, InputData and AnchorDataName declare,
        // so the runtime results line up with the designed outcomes and data.
        const string OUTCOME_DONE = "Done";
        const string OUTCOME_NEXT = "Next Group";
        const string INPUT_COLLECTION = "Collection";
        const string OUTPUT_GROUP = "Each Grouping";

        [WritableValue]
        private string groupField;

        [SelectStringEditor(nameof(AllFields), SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(1, "Field to Group By", new string[] { "Inputs" })]
        public string GroupField
        {
            set
            {
                this.groupField = value;
            }
            get
            {
                return this.groupField;
            }
        }

        [PropertyHidden(true)]
        public string[] AllFields
        {
            // Lists the public property names of the selected type's native type. Before a type is
            // set, the single placeholder entry is all the GroupField dropdown offers.
            get
            {
                if (this.type is not null)
                {
                    return this.type
                        .GetNativeType()
                        .GetProperties()
                        .Select(x => x.Name)
                        .ToArray();
                }
                return new string[] { "-- Select Type First --" };
            }
        }

        [WritableValue]
        private DecisionsType type;

        [PropertyClassification(100, "ListType", new string[] { "Step Information" })]
        [TorveNor.Design.Properties.Attributes.ReadonlyEditor]
        public string ListTypeName
        {
            get
            {
                if (Type is null)
                {
                    return "[no type specified]";
                }
                return Type.GetTypeName();
            }
            set
            {
                // Left empty, so it's read only, eat the value
            }
        }

        public ResultData Run(StepStartData data)
        {
            // only works if there is a collection input selected
            if (!(data.Data[INPUT_COLLECTION] is IList collection))
            {
                // Any input that is not an IList, including null, ends the step with Done and
                // leaves any saved iteration state as it is.
                return new ResultData(OUTCOME_DONE);
            }

            AbstractFlowTrackingData flow = FlowEngine.GetFlowTrackingData(data.FlowTrackingID);
            var prop = this.Type
                .GetNativeType()
                .GetProperty(this.groupField);
            // Also reached when GroupField names no property on the type, since GetProperty
            // returns null for an unknown name.
            if (prop == null)
            {
                throw new BusinessRuleException($"You must configure the field to group by when using this step. The field {this.groupField} could not be found on the currently set type.");
            }

            // GroupBy is deferred, so Count and the later ElementAt each regroup the whole list.
            // Groups keep the order in which their keys first appear, and OfType drops null items.
            // Example: field values A, B, A, C give three groups: A with two items, then B, then
            // C.
            var groups = collection
                .OfType<object>()
                .GroupBy(item => prop.GetValue(item));
            int count = groups.Count();

            RunningStepData runData = flow.GetFlowStepRunData(data.StepTrackingID, false);

            // Combines the step id with the flow tracking id, so the saved state belongs to this
            // step in this flow.
            string dataName = this.FlowStep.Id + data.FlowTrackingID;

            // index of the collection of data
            int index = 0;

            // find the data saved from earlier
            object foreachStepData = null;
            if (runData.FlowDataAtStepStart.ContainsValue(dataName))
            {
                foreachStepData = runData.FlowDataAtStepStart[dataName];
            }
            // check startData
            if (foreachStepData == null)
            {
                // Falls back to the top tracking data's execution data under the same key when
                // this step's start data holds no state.
                foreachStepData = flow.GetTopTrackingData().GetExecutionData(dataName);
            }
            
            // start
            if (foreachStepData == null && collection != null)
            {
                index = 0;
                // The stored Count is not read back later. Each run compares the index against the
                // count computed from the current input.
                runData.FlowDataAtStepStart[dataName] = new ForEachStepData()
                {
                    Count = count,
                    Index = index
                };
            }
            // iterating
            else 
            {
                // The saved object is cloned before Index is raised, so the earlier stored
                // instance stays unchanged. The copy then replaces it under the same key.
                ForEachStepData savedData = (ForEachStepData)foreachStepData;
                savedData = (ForEachStepData)savedData.CloneData();
                
                savedData.Index++;
                index = savedData.Index;
                runData.FlowDataAtStepStart[dataName] = savedData;
            }

            // not done iterating
            if (collection != null && index < count)
            {
                // Example with three groups: runs see index 0, 1 and 2 and return Next Group with
                // that group's items as an object array, and the fourth run reaches index 3 and
                // returns Done. An empty list gives a count of 0, so the first run already returns
                // Done.
                object[] each = groups
                    .ElementAt(index)
                    .ToList()
                    .ToArray();
                return new ResultData(
                    OUTCOME_NEXT
                    , new KeyValuePair<string, object>(OUTPUT_GROUP, each)
                );
            }
            else
            {
                // done iterating, remove data
                try
                {
                    // Removing the state lets the next run of this step start again at index 0.
                    // Any error while removing is ignored, so Done is still returned.
                    runData.FlowDataAtStepStart.Remove(dataName);
                }
                catch
                { }

                return new ResultData(OUTCOME_DONE);
            }
        }

        public override Mapping.OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<Mapping.OutcomeScenarioData> list = new List<Mapping.OutcomeScenarioData>();

                // The type is rechecked each time outcomes are read. If its full name is blank or
                // no longer resolves, the getter sets Type to null, which also clears the input
                // mapping and raises change notices.
                if (Type != null)
                {
                    var typeFullName = DataStructureService.Instance.GetDecisionsTypeFullName(new ServiceLayer.Utilities.SystemUserContext(), Type);
                    if (String.IsNullOrWhiteSpace(typeFullName) || DataStructureService.Instance.GetDecisionsTypeByFullName(new ServiceLayer.Utilities.SystemUserContext(), typeFullName) == null)
                    {
                        Type = null; // will reset the selected type.
                    }
                    else
                    {
                        list.Add(new Mapping.OutcomeScenarioData(OUTCOME_NEXT, new Mapping.DataDescription[]
                        {
                            new Mapping.DataDescription(Type, OUTPUT_GROUP, true, true, false)
                        }));
                    }
                }
                // Without a usable type, Next Group is still offered but carries no data
                // description.
                if (list.Count == 0)
                {
                    list.Add(new Mapping.OutcomeScenarioData(OUTCOME_NEXT));
                }

                list.Add(new Mapping.OutcomeScenarioData(OUTCOME_DONE));

                return list.ToArray();
            }
        }

        public Mapping.DataDescription[] InputData
        {
            get
            {
                // The Collection input is typed by the selected Type, or by object while none is
                // set.
                if (Type != null)
                {
                    return new Mapping.DataDescription[] {
                        new Mapping.DataDescription(Type, INPUT_COLLECTION, true, false, true)
                    };
                }
                return new Mapping.DataDescription[] {
                    new Mapping.DataDescription(new Mapping.QuameVex(typeof(Object)), INPUT_COLLECTION, true, false, true)
                };
            }
        }

        [PropertyClassification("Data")]
        [NullRule]
        public DecisionsType Type
        {
            get => this.type;
            set
            {
                // The input mapping is cleared only when the value really changes, but change
                // notices are raised even when the same value is set again.
                if (!object.Equals(this.type, value))
                {
                    this.FlowStep.InputMapping = null;
                }
                this.type = value;
                OnTypeChanged();
            }
        }

        // InputData and OutcomeScenarios are derived from Type, so they are announced along with
        // it.
        private void OnTypeChanged()
        {
            OnPropertyChanged(nameof(Type));
            OnPropertyChanged(nameof(InputData));
            OnPropertyChanged(nameof(OutcomeScenarios));
        }

        // Sets the type from the new mapping right away, then follows the mapping's later changes
        // through the attached handler.
        public void MappingAdded(Mapping.IInputMapping mapping)
        {
            UpdateListType(mapping);
            AttachPropertyChange(mapping);
        }

        public void UpdateListType(Mapping.IInputMapping mapping)
        {
            // Only a select-value mapping on the Collection input can supply a type. Other
            // mappings and other inputs are ignored.
            if (mapping is Mapping.InputImpl.SelectValueInputMapping valueMapping
                && mapping.InputDataName == INPUT_COLLECTION)
            {
                // if there is no value mapped then there isn't anything we can update to
                if (!valueMapping.HasValue())
                {
                    return;
                }

                // figure out the type via the data the item is being mapped to
                var dataDescs = this.FlowStep.GetDataDescriptionsForStep(Utilities.Data.DataDescriptionType.Read, false, true, true);
                if (dataDescs == null || dataDescs.Length == 0)
                {
                    // no data descriptions, so nothing to set
                    return;
                }
                var dataDescOfItem = valueMapping.GetDataDescription(dataDescs);
                if (dataDescOfItem is not null)
                {
                    // found a data description for this input item
                    mapping.InputDataTypeName = null;
                    // Writes the field rather than the Type property, so the setter does not clear
                    // the input mapping that just supplied the type.
                    this.type = dataDescOfItem.Type;
                    OnTypeChanged();
                }
            }
        }

        public void MappingRemoved(Mapping.IInputMapping mapping)
        {
            // no need to do anything
        }

        public Mapping.IInputMapping[] DefaultInputs
        {
            // Each read builds a fresh Collection mapping with its change handler already
            // attached.
            get
            {
                return new Mapping.IInputMapping[]
                {
                    AttachPropertyChange(new Mapping.InputImpl.SelectValueInputMapping { InputDataName = INPUT_COLLECTION })
                };
            }
        }

        /// <summary>
        /// Attaches an event handler to update the list type if the mapping is changed to something different.
        /// </summary>
        private Mapping.IInputMapping AttachPropertyChange(Mapping.IInputMapping mapping)
        {
            // Returns the same mapping so it can be wrapped inline, as DefaultInputs does.
            // Mappings of other kinds pass through without a handler.
            if (mapping is Mapping.InputImpl.SelectValueInputMapping)
            {
                (mapping as Mapping.InputImpl.SelectValueInputMapping).PropertyChanged += (sender, args) =>
                {
                    UpdateListType(mapping);
                };
            }
            return mapping;
        }

        public string AnchorDataName
        {
            get
            {
                return INPUT_COLLECTION;
            }
        }

        #endregion


    }

    [Writable]
    class ForEachInGroupStepData
    {
        [WritableValue]
        public int Index { get; set; }

        [WritableValue]
        public int Count { get; set; }
    }
}
