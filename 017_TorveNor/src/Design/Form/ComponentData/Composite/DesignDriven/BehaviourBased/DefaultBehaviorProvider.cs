/*
 * A behaviour provider that adds nothing to BaseBehaviorProvider and carries no attributes or name
 * constant.
 */
using TorveNor.ComponentData;
using TorveNor.Design.ConfigurationStorage.Attributes;


namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased
{
    public class DefaultBehaviorProvider : BaseBehaviorProvider
    {
        public DefaultBehaviorProvider() : base()
        {
        }
    }
}
