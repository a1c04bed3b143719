/*
 * Runs an external service method without holding up the flow. Start hands the call to the thread
 * pool and returns at once. When the task ends, the flow engine found by the flow tracking id
 * receives the result or the error. Inputs, outcomes, validation and method details all come from
 * the wrapped synchronous step.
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
    /// "Start" variant of InvokeExternalServiceMethodStep: the call runs as a task off the flow
    /// thread, and the step completes with the call's "Done" result, or errors with its exception,
    /// when the task ends. Inputs and outcomes are those of the wrapped call.
    /// </summary>
    [Writable]
    public class InvokeExternalServiceMethodAsyncStep : BaseFlowAwareStep, IAsyncStep, IDataConsumer, IValidationSource
    {
        /// <summary>
        /// Stored with the step. It is null after the parameterless constructor, and then the
        /// properties give null or empty results.
        /// </summary>
        [WritableValue]
        private InvokeExternalServiceMethodStep call;

        public InvokeExternalServiceMethodAsyncStep() { }

        public InvokeExternalServiceMethodAsyncStep(string className, string methodName, ServiceBindingDefinition binding, string listenUri, Credentials defaultCredentials, string agentId, string externalServiceReferenceId, HttpHeaderDefinition[] httpHeaders)
        {
            this.call = new InvokeExternalServiceMethodStep(className, methodName, binding, listenUri, defaultCredentials, agentId, externalServiceReferenceId, httpHeaders);
        }

        [ReadonlyEditor]
        [PropertyClassification("Method Information")]
        public string MethodName
        {
            get { return call?.MethodName; }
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
            get { return call == null ? new OutcomeScenarioData[0] : call.OutcomeScenarios; }
        }

        public void Start(StepStartData data)
        {
            // The field and the tracking ids are copied into locals before the task starts, so the
            // continuation reads only these locals. With a null call, the lambda throws inside the
            // task and the error goes to engine.Error.
            InvokeExternalServiceMethodStep call = this.call;
            string flowTrackingId = data.FlowTrackingID;
            string stepTrackingId = data.StepTrackingID;

            Task.Run(() => call.Run(data)).ContinueWith(task =>
            {
                FlowEngine engine = FlowEngine.GetEngine(flowTrackingId);
                if (task.IsFaulted)
                {
                    // GetBaseException unwraps the task's AggregateException to the exception Run
                    // threw.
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
            // Prefixes the method name with Start, where the wrapped step uses Invoke.
            if (this.MethodName != null)
            {
                return "Start " + this.MethodName;
            }
            return base.ToString();
        }
    }
}
