/*
 * Copies the array mapped to "Original List" into "New List" without its null elements, then
 * always leaves on the "Done" outcome. ListType describes both the input and the output list.
 * Setting it to a different value clears the step's input mapping. Select-value mappings instead
 * rewrite the backing field from the mapped data's type. After either change, FireChangeEvent
 * tells listeners to reread the type, its display name, InputData and OutcomeScenarios.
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

namespace TorveNor.Design.Flow.CoreSteps
{
    [ShapeImageAndColorProvider(null, "flow step images|list.svg")]
    [Writable]
    [ValidationRules]
    [AutoRegisterStep("Remove Null Items from List Step", "Original List", typeof(object), true, "Data", "List")]
    public class RemoveNullItemsFromList : BaseFlowAwareStep, ISyncStep, IDataProducer, IDataConsumer, IFlowAwareInputMappingChanged
    {
        /// <summary>
        /// Display text derived from ListType; the setter discards any assigned value.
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
        /// Persisted list type; a new step starts with the String type.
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
            // Assigning a different type clears the step's input mapping, while an equal value
            // keeps it. Notifications fire in both cases.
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
        /// These four names are raised together because ListTypeName, InputData and
        /// OutcomeScenarios are all computed from ListType.
        /// </summary>
        private void FireChangeEvent()
        {
            OnPropertyChanged("ListType");
            OnPropertyChanged("ListTypeName");
            OnPropertyChanged("InputData");
            OnPropertyChanged("OutcomeScenarios");
        }

        /// <summary>
        /// The output list is described with the same ListType as the input, so removing nulls
        /// never changes the declared type.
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
        /// Element order is kept. For example, [a, null, b, null] gives [a, b].
        /// </summary>
        public ResultData Run(StepStartData data)
        {
            String outputPath = "Done";
            ResultData result = new ResultData(outputPath);
            String originalListName = "Original List";
            String newListName = "New List";

            System.Collections.Generic.List<object> filteredData = new System.Collections.Generic.List<object>();

            // A missing key or a null value skips filtering and yields an empty "New List".
            if (data.Data.ContainsKey(originalListName) && data.Data[originalListName] != null)
            {
                // A value that is not an Array, such as a List<object>, becomes null here and is
                // treated like an empty input.
                Array originalArray = data.Data[originalListName] as Array;
                if (originalArray != null)
                {
                    for (int i = 0; i < originalArray.Length; i++)
                    {
                        if (originalArray.GetValue(i) != null)
                        {
                            filteredData.Add(originalArray.GetValue(i));
                        }
                    }
                }
            }

            // "New List" is always set, as an object array, even when nothing survived.
            result[newListName] = filteredData.ToArray();


            return result;
        }

        /// <summary>
        /// Built fresh on each read from the current ListType, so the notification from
        /// FireChangeEvent is enough for readers to see a new type.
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
        /// The type is updated at once. Select-value mappings also get a PropertyChanged handler,
        /// so later edits to the selection re-derive the type.
        /// </summary>
        public void MappingAdded(IInputMapping mapping)
        {
            UpdateListType(mapping);
            if (mapping is SelectValueInputMapping)
            {
                ((mapping as SelectValueInputMapping) as INotifyPropertyChanged).PropertyChanged += (object sender, System.ComponentModel.PropertyChangedEventArgs args) => 
                {
                    UpdateListType(mapping);
                };
            }
        }

        /// <summary>
        /// Acts only on a select-value mapping for "Original List" that has a value. It resolves
        /// that value against the step's readable data descriptions and takes the resolved type.
        /// </summary>
        public void UpdateListType(IInputMapping mapping)
        {
            if(mapping is SelectValueInputMapping && mapping.InputDataName == "Original List")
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
                        // Writing the field directly skips the ListType setter, which would clear
                        // FlowStep.InputMapping when the type differs and so drop the mapping that
                        // produced it.
                        _listType = fromMapping.Type;
                        mapping.InputDataTypeName = null;
                        FireChangeEvent();
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing, so ListType keeps the last type derived from a mapping after that mapping
        /// is removed.
        /// </summary>
        public void MappingRemoved(IInputMapping mapping)
        {
        }
    }
}
