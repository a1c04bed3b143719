/*
 * Outputs the array mapped to "Original List" in reverse order as "New List", always on the "Done"
 * outcome. Null elements stay in place in the reversed order. ListType describes both the input
 * and the output list. It changes through its setter, which clears the input mapping on a real
 * change, or through select-value mappings, which write the backing field directly.
 * FireChangeEvent then notifies that the type, its display name, InputData and OutcomeScenarios
 * must be reread.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation;
using TorveNor.Utilities.validation.Rules;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

namespace TorveNor.Design.Flow.CoreSteps
{
    [ShapeImageAndColorProvider(null, "flow step images|list.svg")]
    [Writable]
    [ValidationRules]
    [AutoRegisterStep("Reverse List", "Original List", typeof(object), true, "Data", "List")]
    public class ReverseListStep : BaseFlowAwareStep, ISyncStep, IDataProducer, IDataConsumer, IFlowAwareInputMappingChanged
    {
        /// <summary>
        /// Read-only display of ListType's name; values assigned to it are discarded.
        /// </summary>
        [PropertyClassification(100, "ListType", "Step Information")]
        [ReadonlyEditor]
        public String ListTypeName
        {
            get
            {
                if (ListType != null)
                {
                    return ListType.GetTypeName();
                }
                else
                {
                    return "[no type specified]";
                }
            }
            set
            {

            }
        }

        /// <summary>
        /// Persisted list type, starting as the String type for a new step.
        /// </summary>
        [WritableValue]
        private DecisionsType _listType = new QuameVex(typeof(String));
        [NullRule]
        [PropertyClassification("Data")]
        public DecisionsType ListType
        {
            get
            {
                return _listType;
            }
            // Only a value unequal to the current one clears FlowStep.InputMapping; change
            // notifications are raised either way.
            set
            {
                if (!Object.Equals(_listType, value))
                {
                    FlowStep.InputMapping = null;
                }
                _listType = value;
                FireChangeEvent();
            }
        }

        /// <summary>
        /// ListTypeName, InputData and OutcomeScenarios all derive from ListType, so each is
        /// announced with it.
        /// </summary>
        private void FireChangeEvent()
        {
            OnPropertyChanged("ListType");
            OnPropertyChanged("ListTypeName");
            OnPropertyChanged("InputData");
            OnPropertyChanged("OutcomeScenarios");
        }

        /// <summary>
        /// Output "New List" carries the same ListType as the input.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData(
                        "Done",
                        new DataDescription(ListType, "New List", true, false, false))
                };
            }
        }

        /// <summary>
        /// For example, [a, null, b] becomes [b, null, a]. A missing, null or non-Array input
        /// yields an empty array.
        /// </summary>
        public ResultData Run(StepStartData data)
        {
            String outputPath = "Done";
            ResultData result = new ResultData(outputPath);
            String originalListName = "Original List";
            String newListName = "New List";

            System.Collections.Generic.List<object> reversedData = new System.Collections.Generic.List<object>();

            if(data.Data.ContainsKey(originalListName) && data.Data[originalListName] != null)
            {
                Array originalArray = data.Data[originalListName] as Array;
                if(originalArray != null)
                {
                    // The loop walks from the last index down to 0. A zero-length array never
                    // enters it.
                    for(int i = originalArray.Length - 1; i >= 0; i--)
                    {
                        reversedData.Add(originalArray.GetValue(i));
                    }
                }
            }

            // The result always holds "New List", as an object array.
            result[newListName] = reversedData.ToArray();

            return result;
        }
        /// <summary>
        /// Built fresh on each read, so it always reflects the current ListType.
        /// </summary>
        public DataDescription[] InputData
        {
            get
            {
                return new DataDescription[] {
                    new DataDescription(ListType, "Original List", true, false, false)
                };
            }            
        }

        /// <summary>
        /// Derives the type now. It also re-derives it whenever a select-value mapping raises
        /// PropertyChanged, such as when its selection changes.
        /// </summary>
        public void MappingAdded(IInputMapping mapping)
        {
            UpdateListType(mapping);
            if (mapping is SelectValueInputMapping)
            {
                (mapping as SelectValueInputMapping as INotifyPropertyChanged).PropertyChanged += (object sender, System.ComponentModel.PropertyChangedEventArgs args) =>
                {
                    UpdateListType(mapping);
                };
            }
        }

        /// <summary>
        /// Skips mappings of other kinds, other input names, and select-value mappings without a
        /// value. It also skips a value that cannot be resolved against the step's readable data
        /// descriptions.
        /// </summary>
        public void UpdateListType(IInputMapping mapping)
        {
            if (mapping is SelectValueInputMapping && mapping.InputDataName == "Original List")
            {
                SelectValueInputMapping selectMapping = mapping as SelectValueInputMapping;
                if (!selectMapping.HasValue())
                {
                    return;
                }
                DataDescription[] desc = this.FlowStep.GetDataDescriptionsForStep(DataDescriptionType.Read, false, true, true);
                if (desc != null)
                {
                    DataDescription fromMapping = selectMapping.GetDataDescription(desc);
                    if (fromMapping != null)
                    {
                        // Assigning the field rather than ListType avoids the setter clearing the
                        // input mapping that the type was just read from.
                        _listType = fromMapping.Type;
                        mapping.InputDataTypeName = null;
                        FireChangeEvent();
                    }
                }
            }
        }

        /// <summary>
        /// Empty, so removing a mapping leaves the derived ListType as it was.
        /// </summary>
        public void MappingRemoved(IInputMapping mapping)
        {
        }
    }
}
