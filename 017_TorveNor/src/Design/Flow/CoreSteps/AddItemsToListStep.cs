/*
 * Defines a flow step that joins two lists into one, with the element type kept in `_listType`.
 * That type feeds both inputs ("Original List" and "New Items") and the single "Done" outcome's
 * "New List" value. The type can be set directly through `ListType` or taken from a select-value
 * mapping on either input, through `MappingAdded` and `UpdateListType`. Either path calls
 * `FireTypeChange`, so editors re-read every type-dependent property. `Run` copies the original
 * items first and then the new ones into a fresh array.
 */
using System;
using System.Collections;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.CoreSteps
{
    [AutoRegisterStep("Add Items to List Step", "Original List", typeof (object),
        true, "Data", "List")]
    [ShapeImageAndColorProvider(null, "flow step images|list.svg")]
    [CategoryClassification(101, "Data")]
    [Writable]
    [ValidationRules]
    public class AddItemsToListStep : BaseFlowAwareStep, ISyncStep, IDataConsumer, IDataProducer, IFlowAwareInputMappingChanged
    {
        [PropertyClassification(100, "ListType", "Step Information")]
        [ReadonlyEditor]
        public string ListTypeName
        {
            get { return _listType?.GetTypeName() ?? "[no type specified]"; }
            set { }
        }

        [WritableValue]
        private DecisionsType _listType = new QuameVex(typeof (string));

        [NullRule]
        [PropertyClassification("Data")]
        public DecisionsType ListType
        {
            get { return _listType; }
            set
            {
                // Existing input mappings were made for the old type, so they are cleared only
                // when the type really changes; assigning an equal type keeps them.
                if (!Equals(_listType, value))
                    FlowStep.InputMapping = null;
                _listType = value;
                FireTypeChange();
            }
        }

        /// <summary>
        /// Raises change notices for every property derived from `_listType`, so that the name,
        /// inputs and outcome shape refresh together.
        /// </summary>
        void FireTypeChange()
        {
            OnPropertyChanged("ListType");
            OnPropertyChanged("ListTypeName");
            OnPropertyChanged("InputData");
            OnPropertyChanged("OutcomeScenarios");
        }
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData("Done", new []
                    {
                        new DataDescription(ListType, "New List", true, false),  
                    }), 
                };
            }
        }

        /// <summary>
        /// Builds the result from an empty `ArrayList` and appends each input in turn, always
        /// ending with outcome "Done".
        /// </summary>
        public ResultData Run(StepStartData data)
        {
            ResultData result = new ResultData("Done");

            ArrayList list = new ArrayList();

            // "Original List" is optional: a missing key or a null value adds nothing.
            if (data.Data.ContainsKey("Original List") && data.Data["Original List"] != null)
            {
                Object? originalArray = data.Data["Original List"];

                if (originalArray != null)
                {
                    // The stored value is read as an `Array`, and its items are appended in their
                    // existing order.
                    list.AddRange(originalArray as Array);
                }
            }

            Object? newArray = data.Data["New Items"];
            if (newArray != null)
            {
                // New items go after the original ones; for example, an original [a, b] and new
                // [c] give [a, b, c].
                list.AddRange(newArray as Array);
            }

            // `ToArray` returns an `object[]` holding the joined items.
            result["New List"] = list.ToArray();

            return result;
        }

        /// <summary>
        /// Both inputs share `ListType`, so changing the type retypes them together.
        /// </summary>
        public DataDescription[] InputData
        {
            get
            {
                return new DataDescription[]
                {
                    new DataDescription(ListType, "New Items", true, false), 
                    new DataDescription(ListType, "Original List", true, false), 
                };
                
            }
        }

        /// <summary>
        /// Infers the type now, then subscribes so that later edits to a select-value mapping infer
        /// it again.
        /// </summary>
        public void MappingAdded(IInputMapping mapping)
        {
            UpdateListType(mapping);
            if (mapping is SelectValueInputMapping)
            {  
                ((SelectValueInputMapping) mapping).PropertyChanged += (sender, args) => UpdateListType(mapping);
            }
        }

        /// <summary>
        /// Only select-value mappings on the two list inputs that already hold a value can change
        /// the type; every other case returns without effect.
        /// </summary>
        public void UpdateListType(IInputMapping mapping)
        {
            SelectValueInputMapping valueMapping = mapping as SelectValueInputMapping;
            if (valueMapping != null)
                if (mapping.InputDataName == "New Items" || mapping.InputDataName == "Original List")
                {
                    if (!valueMapping.HasValue()) return;
                    // Gathers the readable data descriptions available to this step, and the
                    // mapping resolves its selected value against them.
                    var descriptions = FlowStep.GetDataDescriptionsForStep(DataDescriptionType.Read, false, true,
                        true);

                    if (descriptions != null)
                    {
                        var description = valueMapping.GetDataDescription(descriptions);
                        if (description != null)
                        {
                            // Adopts the selected data's type, clears the mapping's own type name,
                            // and notifies, all without clearing existing mappings as the setter
                            // would.
                            _listType = description.Type;
                            mapping.InputDataTypeName = null;
                            FireTypeChange();
                        }
                    }
                }
        }

        public void MappingRemoved(IInputMapping mapping)
        {

        }
    }
}
