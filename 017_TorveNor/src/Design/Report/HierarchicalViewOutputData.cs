/*
 * Holds the rows of a hierarchical view. Each row pairs a DynamicDataRow value with an integer
 * nesting level.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;

namespace TorveNor.Design.Report
{
    [Writable]
    public class HierarchicalViewOutputData
    {
        public HierarchicalViewOutputDataRow[] Rows { get; set; }
    }

    [Writable]
    public class HierarchicalViewOutputDataRow
    {
        public DynamicDataRow Value { get; set; }
        public int Level { get; set; }
    }
}
