/*
 * Data-contract snapshot of a rule step for display, holding its name, id, whether it wraps a
 * RuleActionStep and its validation issues.
 */
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Utilities.validation;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service
{
  [DataContract]
  public sealed class RuleActionDisplayData
  {
    public RuleActionDisplayData()
    {
    }

    public RuleActionDisplayData(RuleStep step)
    {
      this.DisplayName = step.Name;
      this.RuleActionId = step.Id;
      // HasFlow is true only when the wrapped step is a RuleActionStep.
      this.HasFlow = step.WrappedStep is RuleActionStep;
      this.ValidationIssues = step.ValidationIssues;
    }

    [DataMember]
    public string DisplayName { get; set; }

    [DataMember]
    public string RuleActionId { get; set; }

    [DataMember]
    public bool HasFlow { get; set; }

    [DataMember]
    public ValidationIssue[] ValidationIssues { get; set; }
  }
}
