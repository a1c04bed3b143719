/*
 * Reads a sequence of RuleStepDisplayData as a tree linked by ParentGroupId. The root is the first
 * step whose parent id is blank, and a step's children are the steps whose parent id equals its
 * id.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Service;

namespace TorveNor.Design.Flow
{
  internal static class RuleExtenders
  {
    internal static RuleStepDisplayData GetRootStepDisplayData(this IEnumerable<RuleStepDisplayData> steps)
    {
      if (steps == null)
        return null;

      // If several steps have blank parent ids, only the first is returned. If none does, the
      // result is null.
      return steps.FirstOrDefault(d => string.IsNullOrWhiteSpace(d.ParentGroupId));
    }

    internal static IEnumerable<RuleStepDisplayData> GetSubStepsDisplayData(this IEnumerable<RuleStepDisplayData> steps, string stepId)
    {
      if (steps == null)
        yield break;

      foreach (RuleStepDisplayData step in steps)
      {
        // A null stepId matches only steps whose ParentGroupId is null, not those with empty or
        // whitespace ids.
        if (step.ParentGroupId == stepId)
          yield return step;
      }
    }
  }
}
