/*
 * Reads one named field from the form session that started the flow. Run takes the session id from
 * flow state, looks up the session through FormService and returns the field's value on the "Done"
 * outcome. The configured Type only shapes the declared output; the value is passed through as
 * stored.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.validation.Rules;


namespace TorveNor.ComponentData
{
    [Writable]
    public class GetFormDataValueStep : BaseFlowAwareStep
    {
        public const string STEP_LABEL = "Get Form Data Value";
        public const string STEP_ID = "get_form_data";

        [WritableValue]
        private DecisionsType type;
        [NullRule]
        [PropertyClassification(new[] { "Data" }, 0)]
        public DecisionsType Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
                OnPropertyChanged("Type");
                // OutcomeScenarios depends on Type, so it is announced as changed too, letting
                // listeners re-read the declared "Value" output.
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                OutcomeScenarioData outcome = new OutcomeScenarioData("Done");
                // With no Type set, the outcome declares no output, although Run still returns a
                // "Value" pair.
                if (type != null)
                {
                    outcome.AddOutputData(new DataDescription(Type, "Value"));
                }

                return new[] { outcome };
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                return new[] { new DataDescription(typeof(string), "Name") };
            }
        }

        public virtual ResultData Run(StepStartData data)
        {
            // Flow state must carry the id under "FromSessionInfoId"; a non-string, empty or
            // whitespace id stops the step with a BusinessRuleException.
            string sessionId = data.CurrentFlowStateData["FromSessionInfoId"] as string;
            if (string.IsNullOrWhiteSpace(sessionId))
            {
                throw new BusinessRuleException("FromSessionInfoId not found in flow state data");
            }

            string formFieldName = data.Data["Name"] as string;
            if (string.IsNullOrWhiteSpace(formFieldName))
            {
                throw new BusinessRuleException("Form Data Name is not specified");
            }

            FormSessionInfo sessionInfo = FormService.GetFormSessionInfo(sessionId, true);
            object value = null;
            // A field absent from SurfaceData yields a null value rather than an error.
            if (sessionInfo.SurfaceData.ContainsKey(formFieldName))
            {
                value = sessionInfo.SurfaceData[formFieldName];
            }

            return new ResultData("Done", new DataPair[] { new DataPair("Value", value) });
        }
    }
}
