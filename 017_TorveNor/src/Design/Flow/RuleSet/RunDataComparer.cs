/*
 * Sorts RuleSetSubsetData by FolderOrder ascending, placing null entries before any non-null
 * entry.
 */
using System;

namespace TorveNor.Design.Flow.RuleSet {

    internal class RunDataComparer : System.Collections.Generic.IComparer<Decisions.FlowSets.RuleSetSubsetData>
    {
        int System.Collections.Generic.IComparer<Decisions.FlowSets.RuleSetSubsetData>.Compare(Decisions.FlowSets.RuleSetSubsetData x, Decisions.FlowSets.RuleSetSubsetData y)
        {
            // Two nulls are equal; otherwise a null compares as smaller.
            if (x == null && y == null)
            {
                return 0;
            }
            else if (x == null)
            {
                return -1;
            }
            else if (y == null)
            {
                return 1;
            }
            else
            {
                return x.FolderOrder.CompareTo(y.FolderOrder);
            }
        }
    }
}
