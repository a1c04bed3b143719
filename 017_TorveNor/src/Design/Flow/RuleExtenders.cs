/*
 * Helpers that treat a flat list of step display records as a tree linked through ParentGroupId:
 * one finds the root, the other lists a group's direct children.
 */
#nullable disable

using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Service;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Extension methods for <see cref="IEnumerable{RuleStepDisplayData}"/>.
    /// </summary>
    internal static class RuleExtenders
    {
        /// <summary>
        /// Retrieves the root <see cref="RuleStepDisplayData"/> from the <see cref="IEnumerable{RuleStepDisplayData}"/>.
        /// </summary>
        internal static RuleStepDisplayData GetRootStepDisplayData(this IEnumerable<RuleStepDisplayData> steps)
        {
            if (steps == null)
            {
                return null;
            }
            // The root is the first step whose ParentGroupId is null, empty or whitespace; the
            // result is null when no step qualifies.
            return steps.FirstOrDefault(d => String.IsNullOrWhiteSpace(d.ParentGroupId));
        }

        internal static IEnumerable<RuleStepDisplayData> GetSubStepsDisplayData(this IEnumerable<RuleStepDisplayData> steps, string stepId)
        {
            if (steps == null)
            {
                yield break;
            }


            foreach (var d in steps)
            {
                // This is an exact string match, so a null stepId returns steps with a null
                // ParentGroupId but not those with an empty one.
                if (d.ParentGroupId == stepId)
                {
                    yield return d;
                }
            }
        }
    }
}
