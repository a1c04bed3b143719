/*
 * Catches exceptions raised in a flow and routes them to an On Exception outcome that carries the
 * error details. IsHandled decides whether an exception is caught and can optionally pass over a
 * BusinessRuleException anywhere in the inner-exception chain. It counts catches per step in the
 * top flow's execution data and throws a NonCatchableFlowException once the count passes
 * MaximumNumberOfCatches. GetExceptionStepRunInstructions packs the message, stack, type, full
 * text and, when known, the failing step and flow into result data whose names match
 * OutcomeScenarios. CompareTo orders catch steps by EvaluationOrder.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Runtime;
using TorveNor.Design.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Service;

namespace TorveNor.Design.Flow.CoreSteps
{
    [EmbeddedElement]
    [Writable]
    [AutoRegisterStep("Catch Exception", new String[]{ "Flow Management" })]
    public class CatchExceptionStep : BaseFlowAwareStep, IExceptionEvaluatedStep, IFlowAwareValidationStep
    {
        // Output names shared by OutcomeScenarios and GetExceptionStepRunInstructions; both must
        // use the same strings for the data to map.
        public static String EXCEPTION_MESSAGE_NAME = "ExceptionMessage";
        public static String EXCEPTION_STACK_NAME = "ExceptionStack";
        public static String EXCEPTION_TYPE_NAME = "ExceptionTypeName";
        public static String EXCEPTION_FULL_TRACE = "ExceptionFullTrace";
        public static String STEP_NAME = "StepName";
        public static String STEP_ID = "StepId";
        public static String FLOW_NAME = "FlowName";
        public static String FLOW_ID = "FlowId";

        [WritableValue]
        private bool avoidBusinessRuleExceptions;

        [WritableValue]
        private int _evaluationOrder;

        // Used by CompareTo to order this step among other exception-evaluated steps.
        [PropertyClassification("Exception Setup")]
        public virtual int EvaluationOrder {
            get { return this._evaluationOrder; }
            set { this._evaluationOrder = value; }
        }

        [WritableValue]
        private int maximumNumberOfCatches = 10;

        [PropertyClassification("Exception Setup")]
        public int MaximumNumberOfCatches
        {
            get
            {
                // A stored value below one is reset to 10 on read, so the limit seen by IsHandled
                // is never zero or negative; the setter itself stores any value.
                if (this.maximumNumberOfCatches < 1) this.maximumNumberOfCatches = 10;
                return this.maximumNumberOfCatches;
            }
            set 
            {
                this.maximumNumberOfCatches = value;
            }
        }

        [PropertyClassification("Exception Setup")]
        public bool AvoidBusinessRuleExceptions
        {
            get
            {
                return this.avoidBusinessRuleExceptions;
            }
            set
            {
                this.avoidBusinessRuleExceptions = value;
            }
        }

        public virtual bool IsHandled(FlowStep step, Exception ex)
        {
            // When set, a BusinessRuleException at the top or at any depth of InnerException makes
            // the step decline. One example is the exception raised by the null-parameter check in
            // InvokeMethodUtility.
            if (this.AvoidBusinessRuleExceptions)
            {
                if (ex is BusinessRuleException)
                    return false;

                // Walks down the chain one level at a time until an exception with no inner
                // exception is reached.
                Exception innerException = ex;
                while (innerException.InnerException != null)
                {
                    if (innerException.InnerException is BusinessRuleException)
                        return false;

                    innerException = innerException.InnerException;
                }
            }

            // The counter lives in the top-level flow's tracking data, so catches are counted for
            // that whole execution.
            PrimaryFlowTrackingData flowExecution = FlowEngine.CurrentEngine.GetTopFlowTrackingData();

            // The key uses the FlowStepId of the step argument, so each step has its own counter.
            String countEntry = "Catch" + step.FlowStepId;

            Object executionObject = flowExecution.GetExecutionData(countEntry);
            if (executionObject == null)
            {
                // The first catch for this key starts the count at 1.
                flowExecution.SetExecutionData(countEntry, 1);
            }
            else
            {
                int executionCount = (int)executionObject;
                // The stored count is compared before it is incremented. With the default of 10,
                // the first catch stores 1, the eleventh stores 11 and the twelfth throws.
                if(executionCount > this.MaximumNumberOfCatches)
                {
                    // The original exception is kept as the inner exception of the non-catchable
                    // one.
                    throw new NonCatchableFlowException("Exception step exceeded maximum catches of " + this.MaximumNumberOfCatches + " on step " + step.Name, ex);
                }
                flowExecution.SetExecutionData(countEntry, executionCount + 1);
            }

            // Returning true reports the exception as handled by this step.
            return true;
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // There is a single outcome. The four exception fields are plain strings, and the
                // step and flow fields are flagged as possibly null because
                // GetExceptionStepRunInstructions adds them only when a prior step is known.
                return new[]
                {
                    new OutcomeScenarioData("On Exception",
                                                                new[]
                                                                    {
                                                                        new DataDescription
                                                                            (
                                                                                typeof (String),
                                                                                EXCEPTION_MESSAGE_NAME),
                                                                        new DataDescription
                                                                            (
                                                                                typeof (String),
                                                                                EXCEPTION_STACK_NAME),
                                                                                new DataDescription
                                                                            (
                                                                                typeof (String),
                                                                                EXCEPTION_TYPE_NAME),
                                                                                new DataDescription
                                                                            (
                                                                                typeof (String),
                                                                                EXCEPTION_FULL_TRACE),
                                                                         new DataDescription
                                                                            (
                                                                                typeof (String),
                                                                                STEP_NAME,
                                                                                false, true, true),
                                                                         new DataDescription
                                                                            (
                                                                                typeof (String),
                                                                                STEP_ID,
                                                                                false, true, true),
                                                                        new DataDescription
                                                                            (
                                                                                typeof (String),
                                                                                FLOW_NAME,
                                                                                false, true, true),
                                                                        new DataDescription
                                                                            (
                                                                                typeof (String),
                                                                                FLOW_ID,
                                                                                false, true, true)
                                                                    })
                };
            }
        }

        public ValidationIssue[] GetValidationIssues(ValidationIssue[] flowStepValidationIssues)
        {
            List<ValidationIssue> issuesToReturn = new List<ValidationIssue>();

            foreach(ValidationIssue issue in flowStepValidationIssues)
            {
                // Drops the name and no-input issues and keeps every other issue.
                if (issue.Reason != AbstractFlowStep.NAME_VALIDATION_REASON  &&
                    issue.Reason != AbstractFlowStep.NO_INPUT_VALIDATION_REASON)
                {
                    issuesToReturn.Add(issue);
                }
            }

            return issuesToReturn.ToArray();
        }

        public ResultData GetExceptionStepRunInstructions(AbstractFlowStep priorStep, FlowStateData data, Exception ex)
        {
            Dictionary<String, Object> stateData = new Dictionary<string,object>();
            stateData.Add(EXCEPTION_MESSAGE_NAME, ex.Message);
            stateData.Add(EXCEPTION_STACK_NAME, ex.StackTrace);
            stateData.Add(EXCEPTION_TYPE_NAME, ex.GetType().FullName);
            stateData.Add(EXCEPTION_FULL_TRACE, ex.ToString());
            
            // With no prior step, the four step and flow keys are absent rather than null.
            if (priorStep != null)
            {
                stateData.Add(STEP_NAME, priorStep.Name);
                stateData.Add(STEP_ID, priorStep.Id);
                // priorStep is read as a FlowStep to reach its Flow.
                stateData.Add(FLOW_NAME, (priorStep as FlowStep).Flow.Name);
                stateData.Add(FLOW_ID, (priorStep as FlowStep).Flow.Id);
            }

            // The outcome name must match the one declared in OutcomeScenarios.
            return new ResultData("On Exception", stateData);       
        }

        public int CompareTo(object obj)
        {
            // Objects that are not exception-evaluated steps compare as equal.
            if(obj is IExceptionEvaluatedStep)
            {
                return this.EvaluationOrder.CompareTo((obj as IExceptionEvaluatedStep).EvaluationOrder);
            }
            return 0;
        }
    }
}
