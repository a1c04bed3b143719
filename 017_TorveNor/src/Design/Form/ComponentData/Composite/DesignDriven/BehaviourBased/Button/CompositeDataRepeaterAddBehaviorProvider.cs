using TorveNor.ComponentData;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Actions.Form;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Form;
using TorveNor.Utilities.Json.Providers;
using Newtonsoft.Json.Linq;
using TorveNor.Utilities;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.Tree;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased.Repeater;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased.Button
{
    /// <summary>
    /// Button behaviour identified by NAME. It declares no members of its own beyond the base.
    /// </summary>
    [ClientOptionProvider]
    public class CompositeDataRepeaterAddBehaviorProvider : BaseBehaviorProvider
    {
        public const string NAME = "Data Repeater Add";

        public CompositeDataRepeaterAddBehaviorProvider() : base()
        {
        }
    }
}
