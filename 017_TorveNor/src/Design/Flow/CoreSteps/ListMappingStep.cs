using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Contexts;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// Base of steps that turn each item of a source (rows of a file, ...) into an object of
    /// OutputType. The item's values are the data the inner mappings read (GetCustomInputData
    /// describes them), and the inner mappings build the one input "ITEM" that becomes the
    /// object. Done gives all the objects as a list.
    /// </summary>
    [Writable]
    public abstract class ListMappingStep : BaseFlowAwareStep, ISyncStep, IDataConsumer, ICustomMappingProviderStep
    {
        protected const string PATH_DONE = "Done";
        protected const string OUTPUT_ITEMS = "Items";

        private DecisionsType outputType;

        [WritableValue]
        private IInputMapping[] innerMappings;

        [WritableValue]
        [PropertyClassification(0, "Output Type", "Data")]
        public virtual DecisionsType OutputType
        {
            get { return outputType; }
            set
            {
                outputType = value;
                OnPropertyChanged(nameof(OutputType));
                OnPropertyChanged(nameof(OutcomeScenarios));
            }
        }

        /// <summary>
        /// The mappings of "ITEM", edited through ListMappingStepWrapper.
        /// </summary>
        [PropertyHidden]
        public IInputMapping[] InnerMappings
        {
            get { return innerMappings; }
            set
            {
                innerMappings = value;
                OnPropertyChanged(nameof(InnerMappings));
            }
        }

        public abstract DataDescription[] InputData { get; }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    OutputType == null
                        ? new OutcomeScenarioData(PATH_DONE)
                        : new OutcomeScenarioData(PATH_DONE, new DataDescription[] { new DataDescription(OutputType, OUTPUT_ITEMS, true) })
                };
            }
        }

        /// <summary>
        /// The values of one source item, as the inner mappings see them.
        /// </summary>
        public abstract DataDescription[] GetCustomInputData(DataDescriptionType descriptionType);

        /// <summary>
        /// One state per source item, holding the values GetCustomInputData describes.
        /// </summary>
        protected abstract IEnumerable<FlowStateData> GetItems(StepStartData data);

        public IContextProvider GetCustomInputMappingContext()
        {
            return new MappingConsumerContextProvider(new ListMappingStepWrapper(this));
        }

        /// <summary>
        /// Maps every item to an object of OutputType; an item whose mapping gives nothing is
        /// left out. The list is typed as OutputType[].
        /// </summary>
        public virtual ResultData Run(StepStartData data)
        {
            if (OutputType == null)
                throw new LoggedException("Output type is not set");

            ListMappingStepWrapper wrapper = new ListMappingStepWrapper(this);
            DataDescription[] itemInput = wrapper.InputData;
            List<object> items = new List<object>();
            foreach (FlowStateData itemData in GetItems(data) ?? Enumerable.Empty<FlowStateData>())
            {
                Dictionary<string, object> values = MappingUtility.GetInputMappingValues(itemData, itemInput, InnerMappings ?? new IInputMapping[0], wrapper);
                if (values.TryGetValue("ITEM", out object item) && item != null)
                    items.Add(item);
            }

            Array result = Array.CreateInstance(DataUtilities.GetNativeType(OutputType), items.Count);
            for (int i = 0; i < items.Count; i++)
                result.SetValue(items[i], i);
            return new ResultData(PATH_DONE, new Dictionary<string, object> { { OUTPUT_ITEMS, result } });
        }
    }
}
