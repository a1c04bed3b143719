using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service
{
    /// <summary>
    /// Tells the rule designer that a step of a rule was added, deleted, changed or moved; it
    /// carries the step's display data for the client to redraw.
    /// </summary>
    [DataContract]
    public class RuleServiceStepNotification : RuleServiceNotification
    {
        [DataMember]
        public string StepId { get; private set; }

        [DataMember]
        public RuleStepDisplayData DisplayData { get; set; }

        [DataMember]
        public string ChangedPropertyName { get; set; }

        public RuleServiceStepNotification(string ruleId, string stepId, RuleServiceNotificationType notificationType)
            : base(ruleId, notificationType)
        {
            this.StepId = stepId;
        }

        /// <summary>
        /// A group of steps moved is a row moved; a single step moved is a step moved.
        /// </summary>
        public static RuleServiceStepNotification CreateMoveStepNotification(Rule rule, RuleStep step)
        {
            var notificationType = step.StepType == RuleStepType.Step ? RuleServiceNotificationType.StepMoved : RuleServiceNotificationType.RowMoved;
            return new RuleServiceStepNotification(rule.Id, step.Id, notificationType)
            {
                DisplayData = step.DisplayData
            };
        }
    }
}
