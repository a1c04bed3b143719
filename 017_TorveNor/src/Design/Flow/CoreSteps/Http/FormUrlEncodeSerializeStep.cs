using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation.Rules;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.CoreSteps.Http
{
    /// <summary>
    /// Descision step used to serialize a data type to a Form Url.
    /// </summary>
    [Writable]
    [ValidationRules]
    [AutoRegisterStep("Serialize to Form URL Encoded", "Integration", "HTTP")]
    [ShapeImageAndColorProvider(null, @"flow step images|serialize_to_form_url_encode.svg")]
    public class FormUrlEncodeSerializeStep : BaseFlowAwareStep, IDataConsumer, IDataProducer, ISyncStep
    {
        // outcome scenario paths.
        private const string DONE_PATH = "Done";
        private const string ERROR_PATH = "Error";

        // names for the data this step uses.
        private const string OBJECT_TO_SERIALIZE_DATA_NAME = "Object to Serialize";
        private const string ERROR_MESSAGE_DATA_NAME = "Error Message";
        private const string OUTPUT_DATA_NAME = "Form URL Encoded Result";

        // data that is dynamically refreshed via the IDataConsumer interface
        [WritableValue]
        private DecisionsType _type;

        public FormUrlEncodeSerializeStep() { }

        /// <summary>
        /// Lets the step be created with its type already chosen; the parameterless constructor is
        /// kept for storage and designer creation.
        /// </summary>
        public FormUrlEncodeSerializeStep(DecisionsType type)
        {
            _type = type;
        }        

        /// <summary>
        /// Type property representing the data that we will want to serialize to a Form Url Encoded
        /// </summary>
        [NullRule]
        [PropertyClassification(new[]{ "Parameters" }, "Type", 0)]
        public DecisionsType Type
        {
            get { return _type; }
            set
            {
                // InputData is derived from Type, so the designer is told about both changes and
                // refreshes the input mapping.
                _type = value;
                OnPropertyChanged("Type");
                OnPropertyChanged("InputData");
            }
        }

        /// <summary>
        /// OutcomeScenarios required by the interface for the step, has the Done and Error paths and data definitions.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new[]
                {
                    new OutcomeScenarioData(DONE_PATH, new DataDescription(new QuameVex(typeof(string)), OUTPUT_DATA_NAME)),
                    new OutcomeScenarioData(ERROR_PATH, new DataDescription(new QuameVex(typeof(string)), ERROR_MESSAGE_DATA_NAME)),
                };
            }
        }

        /// <summary>
        /// Run method for the step.
        /// </summary>
        /// <param name="data">StepStartData - data about the running step and the data that is being passed to it.</param>
        /// <returns>ResultData - the resulting outcome and data from the running step.</returns>
        public ResultData Run(StepStartData data)
        {
            try
            {
                // A missing input key throws from the indexer and goes to the Error path rather
                // than escaping the step.
                string formUrlResult = HttpUtilities.SerializeObjectToFormUrlEncoded(data.Data[OBJECT_TO_SERIALIZE_DATA_NAME]);

                // Create a dictionary of results, add the serialized result to the step and return as Done.
                var output = new Dictionary<string, object> { {OUTPUT_DATA_NAME, formUrlResult } };
                return new ResultData(DONE_PATH, output);
            }
            catch (System.Exception exception)
            {
                // Create a dictionary of results, add the error to the step and return as Error.
                var output = new Dictionary<string, object> { { ERROR_MESSAGE_DATA_NAME, exception.ToString() } };
                return new ResultData(ERROR_PATH, output);
            }
        }

        /// <summary>
        ///  InputData decribes to Decisions what data the step uses as an input from other steps.
        /// </summary>
        public DataDescription[] InputData
        {
            get 
            {
                // Until a type is chosen the step takes no inputs, which means Run fails on the
                // missing key and returns Error.
                if (Type == null)
                {
                    return new DataDescription[0];
                }
                // The declared input type follows the selected Type, so any mapped object must
                // match it.
                return new[] { new DataDescription(Type, OBJECT_TO_SERIALIZE_DATA_NAME) };
            }

        }
    }
}
