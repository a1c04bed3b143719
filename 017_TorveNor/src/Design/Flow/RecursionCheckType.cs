/*
 * Which settings govern recursion checking: the top flow's, this flow's, or none (Off).
 */
using System.ComponentModel;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow
{
    public enum RecursionCheckType
    {
        [Description("Use Top Flow Settings")]
        TopFlow,

        [Description("Use This Flows Settings")]
        ThisFlow,

        [Description("Off")]
        Off
    }
}
