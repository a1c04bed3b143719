/*
 * Action display ranking: Primary, Secondary or None, numbered 0 to 2.
 */
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions
{
    public enum ActionDisplayType
    {
        Primary,
        Secondary,
        None
    }
}
