/*
 * Data contracts for reporting rule execution progress to a debugger client. A base record carries
 * an index and a start time, and there is one subtype each for a rule exception, rule completion,
 * a step exception, a step starting and a step finishing. RuleStepEvaluation records one step's
 * condition as text and renders it as a plain or HTML phrase, colored by its result.
 */
namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    using TorveNor.Design.Flow.Service.Debugging.Events;
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Every new subtype needs its own KnownType entry here. Otherwise a DataContract serializer
    /// rejects it when it is sent through a member typed as this base class.
    /// </summary>
    [DataContract]
    [KnownType(typeof(RuleExceptionProgressData))]
    [KnownType(typeof(RuleExecutionCompletedProgressData))]
    [KnownType(typeof(RuleStepExceptionProgressData))]
    [KnownType(typeof(RuleStepExecutingProgressData))]
    [KnownType(typeof(RuleStepExecutedProgressData))]
    public abstract class AbstractRuleProgressData
    {
        [DataMember]
        public int Index { get; set; }

        [DataMember]
        public DateTime Start { get; set; }
    }

    [DataContract]
    public sealed class RuleExceptionProgressData : AbstractRuleProgressData
    {
        [DataMember]
        public string ExceptionMessage { get; set; }

        [DataMember]
        public string ExceptionStack { get; set; }
    }

    [DataContract]
    public sealed class RuleExecutionCompletedProgressData : AbstractRuleProgressData
    {
        [DataMember]
        public RuleExecutionResult Result { get; set; }

        [DataMember]
        public DateTime End { get; set; }

        [DataMember]
        public TimeSpan Duration { get; set; }

        [DataMember]
        public string LastRuleStepId { get; set; }
    }


    [DataContract]
    public sealed class RuleStepExceptionProgressData : AbstractRuleProgressData
    {
        [DataMember]
        public string StepId { get; set; }

        [DataMember]
        public string ExceptionMessage { get; set; }

        [DataMember]
        public string ExceptionStack { get; set; }
    }

    [DataContract]
    public sealed class RuleStepExecutedProgressData : AbstractRuleProgressData
    {
        [DataMember]
        public string StepId { get; set; }

        [DataMember]
        public RuleExecutionResult Result { get; set; }

        [DataMember]
        public DateTime End { get; set; }

        [DataMember]
        public RuleStepEvaluation Evaluation { get; set; }
    }

    [DataContract]
    public sealed class RuleStepExecutingProgressData : AbstractRuleProgressData
    {
        [DataMember]
        public string StepId { get; set; }

        [DataMember]
        public string StepName { get; set; }

        [DataMember]
        public string InputData { get; set; }
    }

    [DataContract]
    public class RuleStepEvaluation
    {
        public const string NO_ANCHOR_VALUE_TEXT = "[No Value]";

        [DataMember]
        public string Anchor { get; set; }

        [DataMember]
        public string Verb { get; set; }

        [DataMember]
        public string Values { get; set; }

        [DataMember]
        public bool WithNot { get; set; }

        [DataMember]
        public string RowId { get; set; }

        /// <summary>
        /// Builds "[Not ]Anchor Verb Values". Only a True result counts as true: in HTML it is
        /// shown italic green and every other result red, while plain text gets " [true]" or "
        /// [false]". For example, with WithNot set, Anchor "Age", Verb "is greater than", Values
        /// "18" and a True result, plain text gives "Not Age is greater than 18 [true]".
        /// </summary>
        public string GetPhrase(bool html)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            if (this.WithNot)
            {
                sb.Append("Not ");
            }
            sb.Append(this.Anchor).Append(" ");
            sb.Append(this.Verb).Append(" ");
            sb.Append(this.Values);
            if (html)
            {
                if (this.Result == RuleExecutionResult.True)
                {
                    return "<span style =\"font-style:italic; color:green\">" + sb + "</span>";
                }
                else
                {
                    return "<span style =\"font-style:italic; color:red\">" + sb + "</span>";
                }
            }
            else
            {
                if (this.Result == RuleExecutionResult.True)
                {
                    return sb + " [true]";
                }
                else
                {
                    return sb + " [false]";
                }
            }

        }
        [DataMember]
        public bool BeyondThePath { get; set; }

        [DataMember]
        public RuleExecutionResult Result { get; set; }

        /// <summary>
        /// Without a step, only the result, the path flag and the row id are filled in. An
        /// unresolved anchor shows NO_ANCHOR_VALUE_TEXT, and a missing verb shows "[Pick Verb]".
        /// </summary>
        internal static RuleStepEvaluation Create(
            RuleStep step,
            Mapping.FlowStateData stateData,
            RuleExecutionResult result,
            bool beyondThePath,
            string rowId = null,
            TorveNor.ServiceLayer.Services.ContextData.DataPair[] stepInputValues = null)
        {
            RuleStepEvaluation retval = new RuleStepEvaluation()
            {
                Result = result,
                BeyondThePath = beyondThePath
            };
            if (step != null)
            {
                retval.Anchor = RuleUtilities.GetResolvedAnchorValue(step, stateData, NO_ANCHOR_VALUE_TEXT);
                retval.Verb = step.GetVerbInfo() ?? "[Pick Verb]";
                retval.Values = step.GetMappedValueInfo(stateData, stepInputValues);
                retval.WithNot = step.EvaluateWithNot;
            }
            retval.RowId = rowId;
            retval.BeyondThePath = beyondThePath;
            retval.Result = result;
            return retval;
        }
    }

}
