/*
 * Declares the behaviour provider named "Data Repeater Remove". It adds only that name constant to
 * what BaseBehaviorProvider supplies, and carries the ClientOptionProvider attribute.
 */
using TorveNor.ComponentData;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.Data;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased.Button
{
    [ClientOptionProvider]
    public class CompositeDataRepeaterRemoveBehaviorProvider : BaseBehaviorProvider
    {
        public const string NAME = "Data Repeater Remove";

        public CompositeDataRepeaterRemoveBehaviorProvider() : base()
        {
        }
    }
}
