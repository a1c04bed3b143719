/*
 * Presents a `ListMappingStep` as a step with a single input, "ITEM", whose type is the wrapped
 * step's `OutputType`. Its input mappings are stored in the wrapped step's `InnerMappings`. The
 * wrapper has no outcomes, outputs or inner step, and its information lookups return null.
 * Mappings are matched to "ITEM" by input name.
 */
using System;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Service;
using System.ComponentModel;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.Data;
using System.Xml.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Utilities;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.Mapping.InputImpl;

namespace TorveNor.Design.Flow.CoreSteps
{
    public sealed class ListMappingStepWrapper : IFlowStepWrapper, INotifyPropertyChanged, IDataConsumer
    {
        ListMappingStep step;
        public ListMappingStepWrapper(ListMappingStep step)
        {
            // Every member reads through `step`, so a null step is rejected here.
            if (step == null)
                throw new ArgumentNullException("step");
            this.step = step;
        }

        public DataDescription[] InputData
        {
            get {
                // With no output type there is nothing to map, so an empty array is returned.
                if(step.OutputType == null)
                    return new DataDescription[0];
                return new DataDescription[] { new DataDescription(step.OutputType, "ITEM", false, true) };
            }
        }
        public IInputMapping[] InputMapping
        {
            // Reads and writes go straight to the wrapped step, so mappings edited here are stored
            // on it.
            get { return step.InnerMappings; }
            set { step.InnerMappings = value;  }
        }
        public DataDescriptionInformation GetDataDescriptionInfo(DataDescription data)
        {
            // No extra information is given for data descriptions; this always returns null.
            return null;
        }
        public OutcomeScenarioInformation GetOutcomeScenarioInfo(OutcomeScenarioData data)
        {
            return null;
        }

        public AbstractFlowStep InnerStep{
            get { return null; }
        }
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get { return new OutcomeScenarioData[0]; }
        }

        public IOutputMapping[] OutputMapping
        {
            // The wrapper produces no outputs; assigned mappings are discarded.
            get { return new IOutputMapping[0]; }
            set { }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DataDescription[] GetDataDescriptionsForStep(DataDescriptionType dataDescriptionType)
        {
            // Available data is supplied by the wrapped step's custom input list, chosen by
            // `dataDescriptionType`.
            return step.GetCustomInputData(dataDescriptionType);
        }

        public DataDescription GetDataDescriptionForMapping(object rawMapping)
        {
            if (rawMapping is IInputMapping)
            {
                var mapping = (IInputMapping)rawMapping;
                // Returns the input whose name matches the mapping, or null; for example, a
                // mapping named "ITEM" finds the single input when `OutputType` is set, and finds
                // nothing when it is not.
                return (InputData??new DataDescription[0]).FirstOrDefault(delegate (DataDescription m)
                {
                    return m != null && m.Name == mapping.InputDataName;
                });
            }
            else
            {
                // Only `IInputMapping` objects are accepted; any other object throws.
                throw new ArgumentException("Unknown mapping type.", "mappingObject");
            }
        }
    }
}
