/*
 * Declares the behaviour provider registered under the name "Data Repeater Add". Its only member
 * of its own is that name constant, and everything else comes from BaseBehaviorProvider. The class
 * carries the ClientOptionProvider attribute.
 */
using TorveNor.ComponentData;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.ContextData;
using Newtonsoft.Json.Linq;
using TorveNor.Utilities;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased.Button
{
    [ClientOptionProvider]
    public class CompositeDataRepeaterAddBehaviorProvider : BaseBehaviorProvider
    {
        public const string NAME = "Data Repeater Add";

        public CompositeDataRepeaterAddBehaviorProvider() : base()
        {
        }
    }
}
