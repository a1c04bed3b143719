/*
 * Defines a flow step that catches exceptions raised during a flow and routes their details onto
 * the exception path. IsHandled decides whether this step takes a given exception. It declines
 * when business-rule exceptions are to be avoided. Otherwise it counts catches per step in the top
 * flow tracking data and throws a non-catchable exception once the limit is passed.
 * GetExceptionStepRunInstructions packs the exception and the failing step's details into result
 * data whose keys match the outputs declared by OutcomeScenarios. EvaluationOrder, through
 * CompareTo, orders this step against other exception-evaluated steps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.CoreSteps
{
    [EmbeddedElement]
    [Writable]
    [AutoRegisterStep("Catch Exception", "Flow Management", "Error Handling")]
    public class CatchExceptionStep : BaseFlowAwareStep, IStepWithDefaultShapeSettings, IExceptionEvaluatedStep, TorveNor.Design.Flow.Interface.IFlowAwareValidationStep
    {
        #region Properties
        /// <summary>
        /// Defaults to false, so business-rule exceptions go through the catch counting in
        /// IsHandled like any other exception.
        /// </summary>
        [WritableValue]
        private bool avoidBusinessRuleExceptions = false;

        /// <summary>
        /// Built anew on every read, so a caller that changes the returned settings does not alter
        /// what later reads return.
        /// </summary>
        public FlowStepShapeSettings DefaultShapeSettings =>
        new FlowStepShapeSettings()
        {
            HasImage = false,
            ShapeType = FlowStepShapeType.Waypoint,
            WaypointType = FlowStepWaypointType.Exception,
            Image = new ImageInfo
            {
                ImageType = ImageInfoType.StoredImage,
                ImageId = "flow step images|catch_exception.svg"
            },
            ShapeSettings = new FlowStepCustomShapeSettings()
            {
                BorderColor = new DesignerColor()
                {
                    Type = ThemeGradientType.SolidColor,
                    ColorName = "#FFFFFF"
                },
                BackgroundColor = new DesignerColor()
                {
                    Type = ThemeGradientType.SolidColor,
                    ColorName = "#858585"
                }
            },
            Width = 23,
            Height = 42,
        };

        /// <summary>
        /// Used by CompareTo to order this step against other exception-evaluated steps; it
        /// defaults to 0.
        /// </summary>
        [PropertyClassification("Exception Setup")]
        public virtual int EvaluationOrder
        {
            get => _evaluationOrder;
            set => _evaluationOrder = value;
        }
        
        [WritableValue]
        private int _evaluationOrder = 0;

        [PropertyClassification("Exception Setup")]
        public int MaximumNumberOfCatches
        {
            // Values below 1 are replaced by 10 and written back to the field, so a stored 0 or
            // negative limit reads as the default; IsHandled goes through this getter.
            get
            {
                if (this.maximumNumberOfCatches < 1)
                {
                    this.maximumNumberOfCatches = 10;
                }

                return maximumNumberOfCatches;
            }

            set => maximumNumberOfCatches = value;
        }

        [WritableValue]
        private int maximumNumberOfCatches = 10;


        [PropertyClassification("Exception Setup")]
        public bool AvoidBusinessRuleExceptions
        {
            get { return avoidBusinessRuleExceptions; }
            set { avoidBusinessRuleExceptions = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Keys of the exception-path output data; OutcomeScenarios declares them and
        /// GetExceptionStepRunInstructions fills them, so both must use the same names.
        /// </summary>
        public static string EXCEPTION_MESSAGE_NAME = "ExceptionMessage";
        public static string EXCEPTION_STACK_NAME = "ExceptionStack";
        public static string EXCEPTION_TYPE_NAME = "ExceptionTypeName";
        public static string EXCEPTION_FULL_TRACE = "ExceptionFullTrace";

        public static string STEP_NAME = "StepName";
        public static string STEP_ID = "StepId";
        public static string FLOW_NAME = "FlowName";
        public static string FLOW_ID = "FlowId";

        /// <summary>
        /// Returns true when this step takes the exception, and as a side effect records the catch
        /// under a per-step key.
        /// </summary>
        public virtual bool IsHandled(FlowStep step, Exception ex)
        {
            if (this.AvoidBusinessRuleExceptions)
            {
                if (ex is BusinessRuleException)
                {
                    return false;
                }

                // Walks the whole InnerException chain, so a business-rule exception wrapped at
                // any depth also makes the step decline.
                Exception subEx = ex;
                while (subEx.InnerException != null)
                {
                    subEx = subEx.InnerException;
                    if (subEx is BusinessRuleException)
                    {
                        return false;
                    }
                }

                return false;
            }

            // Check for number of catches
            PrimaryFlowTrackingData topTrackingData = FlowEngine.CurrentEngine.GetTopFlowTrackingData();
            // The key is built from the step's FlowStepId and kept in the top tracking data, so
            // the count grows across every catch by this step in that run rather than starting
            // over for each exception.
            string catchKey = "Catch" + step.FlowStepId;

            object executionData = topTrackingData.GetExecutionData(catchKey);
            if (executionData == null)
            {
                topTrackingData.SetExecutionData(catchKey, 1);
            }
            else
            {
                // The stored count is compared before it is incremented: with the default limit of
                // 10, calls store 1 through 11 and the twelfth call throws, passing the original
                // exception along.
                if ((int)executionData > this.MaximumNumberOfCatches)
                {
                    throw new NonCatchableFlowException("Exception step exceeded maximum catches of " + this.MaximumNumberOfCatches + " on step " + step.Name, ex);
                }
                topTrackingData.SetExecutionData(catchKey, (int)executionData + 1);
            }
            
            return true;
        }
        #endregion

        /// <summary>
        /// Declares one scenario on the exception path; the four step and flow items carry extra
        /// flags and are only filled when a prior step is known.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios => new OutcomeScenarioData[]
        {
            new OutcomeScenarioData(FlowStep.PATH_ON_EXCEPTION,
                new DataDescription(typeof(string), EXCEPTION_MESSAGE_NAME),
                new DataDescription(typeof(string), EXCEPTION_STACK_NAME),
                new DataDescription(typeof(string), EXCEPTION_TYPE_NAME),
                new DataDescription(typeof(string), EXCEPTION_FULL_TRACE),
                new DataDescription(typeof(string), STEP_NAME, false, true, true),
                new DataDescription(typeof(string), STEP_ID, false, true, true),
                new DataDescription(typeof(string), FLOW_NAME, false, true, true),
                new DataDescription(typeof(string), FLOW_ID, false, true, true)
            )
        };

        #region ValidationIssue[] GetValidationIssues(ValidationIssue[])
        /// <summary>
        /// Filters the validation issues of the step, dropping those about
        /// the step name and about missing inputs.
        /// </summary>
        /// <param name="flowStepValidationIssues"></param>
        /// <returns></returns>
        public ValidationIssue[] GetValidationIssues(ValidationIssue[] flowStepValidationIssues)
        {
            // Keeps every issue except those whose Reason equals the translated name or no-input
            // reason; the match is on translated text, so those reasons must come from the same
            // translation.
            List<ValidationIssue> validationIssues = new List<ValidationIssue>();

            foreach (ValidationIssue validationIssue in flowStepValidationIssues)
            {
                // ignore any issues about inputs we don't have
                if (validationIssue.Reason != TorveNor.Utilities.TranslationServiceHelper.GetMyTranslatedText(AbstractFlowStep.NAME_VALIDATION_REASON)
                    && validationIssue.Reason != TorveNor.Utilities.TranslationServiceHelper.GetMyTranslatedText(AbstractFlowStep.NO_INPUT_VALIDATION_REASON))
                {
                    validationIssues.Add(validationIssue);
                    continue;
                }
            }

            return validationIssues.ToArray();
        }
        #endregion

        /// <summary>
        /// Returns result data on the exception path; each key is added once, and the four step and
        /// flow keys are left out when priorStep is null.
        /// </summary>
        public ResultData GetExceptionStepRunInstructions(AbstractFlowStep priorStep, FlowStateData data, Exception ex)
        {
            Dictionary<string, object> actualData = new Dictionary<string, object>();

            actualData.Add(EXCEPTION_MESSAGE_NAME, ex.Message);
            // An exception that was never thrown has no stack trace, so the current call stack is
            // captured here instead of leaving the stack item empty.
            if (string.IsNullOrEmpty(ex.StackTrace))
            {
                actualData.Add(EXCEPTION_STACK_NAME, new StackTrace().ToString());
            }
            else
            {
                actualData.Add(EXCEPTION_STACK_NAME, ex.StackTrace);
            }
            actualData.Add(EXCEPTION_TYPE_NAME, ex.GetType().FullName);
            actualData.Add(EXCEPTION_FULL_TRACE, ex.ToString());
            if (priorStep != null)
            {
                actualData.Add(STEP_NAME, priorStep.Name);
                actualData.Add(STEP_ID, priorStep.Id);
                // The flow name and id come from the step's Flow, reached by casting priorStep to
                // FlowStep.
                actualData.Add(FLOW_NAME, (priorStep as FlowStep).Flow.Name);
                actualData.Add(FLOW_ID, (priorStep as FlowStep).Flow.Id);
            }
            return new ResultData(FlowStep.PATH_ON_EXCEPTION, actualData);
        }

        /// <summary>
        /// Orders by EvaluationOrder against other exception-evaluated steps; any other object
        /// compares as equal, returning 0.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is IExceptionEvaluatedStep)
            {
                return this.EvaluationOrder.CompareTo((obj as IExceptionEvaluatedStep).EvaluationOrder);
            }
            return 0;
        }
    }
}
