/*
 * Action display tiers: primary, secondary or none.
 */
namespace TorveNor.ServiceLayer.Actions 
{
    public enum ActionDisplayType
    {
        Primary,
        Secondary,
        None
    }
}
