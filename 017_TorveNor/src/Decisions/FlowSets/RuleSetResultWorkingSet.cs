/*
 * Accumulates rule outcomes and current named data while a rule set runs; both collections start
 * empty.
 */
using System.Collections.Generic;

namespace Decisions.FlowSets
{
    public class RuleSetResultWorkingSet
    {
        internal List<AbstractFlowSetReturn> Results { get => results; }
        List<AbstractFlowSetReturn> results = new List<AbstractFlowSetReturn>();
        internal Dictionary<string, object> CurrentData { get => currentData; }
        Dictionary<string, object> currentData = new Dictionary<string, object>();
    }
}
