/*
 * Runs a wrapped InvokeExternalWebServiceMethodStep on a thread-pool task so the flow is not held
 * while the web service answers, then reports the outcome to the FlowEngine found by the flow's
 * tracking ID. All designer-facing members (names, inputs, outcomes, validation, display text)
 * pass straight through to the wrapped step, and each tolerates the wrapped step being null.
 */
using System.Threading.Tasks;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ExternalServiceReference;

namespace TorveNor.Design.Flow.StepImplementations
{
    /// <summary>
    /// "Start" variant of InvokeExternalWebServiceMethodStep: the call runs as a task off the flow
    /// thread, and the step completes with the call's "Done" result, or errors with its exception,
    /// when the task ends. Inputs and outcomes are those of the wrapped call.
    /// </summary>
    [Writable]
    public class InvokeExternalWebServiceMethodAsyncStep : BaseFlowAwareStep, IAsyncStep, IDataConsumer, IValidationSource
    {
        /// <summary>
        /// The only persisted state; it is null after the parameterless constructor, so every
        /// member below checks it before use.
        /// </summary>
        [WritableValue]
        private InvokeExternalWebServiceMethodStep call;

        public InvokeExternalWebServiceMethodAsyncStep() { }

        public InvokeExternalWebServiceMethodAsyncStep(string className, string methodName, string operationName, string url, bool shareSession, Credentials defaultCredentials)
        {
            this.call = new InvokeExternalWebServiceMethodStep(className, methodName, operationName, url, shareSession, defaultCredentials);
        }

        [ReadonlyEditor]
        [PropertyClassification("Method Information")]
        public string MethodName
        {
            get { return call?.MethodName; }
            // The setter ignores the value; the name is fixed by the wrapped step.
            set { }
        }

        [ReadonlyEditor]
        [PropertyClassification("Method Information")]
        public string ClassName
        {
            get { return call?.ClassName; }
            set { }
        }

        [PropertyHidden]
        public DataDescription[] InputData
        {
            get { return call?.InputData; }
        }

        [PropertyHidden]
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            // With no wrapped step the designer sees no outcomes rather than a null array.
            get { return call == null ? new OutcomeScenarioData[0] : call.OutcomeScenarios; }
        }

        public void Start(StepStartData data)
        {
            // The step and both tracking IDs are read once here, so the task and its continuation
            // use the values current at Start.
            InvokeExternalWebServiceMethodStep call = this.call;
            string flowTrackingId = data.FlowTrackingID;
            string stepTrackingId = data.StepTrackingID;

            // Start returns at once. The continuation runs on either outcome, and a null wrapped
            // step also ends here, as a fault reported through Error.
            Task.Run(() => call.Run(data)).ContinueWith(task =>
            {
                FlowEngine engine = FlowEngine.GetEngine(flowTrackingId);
                if (task.IsFaulted)
                {
                    // GetBaseException unwraps the AggregateException that a faulted task holds,
                    // so the engine gets the exception thrown by the call itself.
                    engine.Error(flowTrackingId, stepTrackingId, task.Exception.GetBaseException());
                }
                else
                {
                    engine.Done(flowTrackingId, stepTrackingId, task.Result);
                }
            });
        }

        public ValidationIssue[] GetValidationIssues()
        {
            return call == null ? new ValidationIssue[0] : call.GetValidationIssues();
        }

        public override string ToString()
        {
            string name = call == null ? null : (string.IsNullOrEmpty(call.OperationName) ? call.MethodName : call.OperationName);
            if (name != null)
            {
                return "Start " + name;
            }
            return base.ToString();
        }
    }
}
