using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Form;
using Welnotec.Components;
using NorbeTix.UI.Core.FormDesignerModel;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased.Button
{
    /// <summary>
    /// simple behavior provider for trigger a form to revisit the previous form.
    /// </summary>
    [ClientOptionProvider]
    public class PreviousBehaviorProvider : BaseBehaviorProvider
    {
        /// <summary>
        /// Shown name of the behaviour that makes the button return to the previous form.
        /// </summary>
        public const string NAME = "Previous";
    }
}
