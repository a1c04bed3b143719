/*
 * Description attributes give display labels that differ from member names; for example, Hierarchy
 * shows as Conditional.
 */
using System.ComponentModel;

namespace Decisions.FlowSets
{
    public enum FlowSetTemplateType
    {
        [Description("Template w/ Instances")]
        Parameterized = 0,
        [Description("Instance")]
        Simple = 1,
        [Description("Conditional")]
        Hierarchy = 2,
    }
}
