using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Form;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased.Button
{
    /// <summary>
    /// Behavior Provider that renders a button that activates a form 'refresh'
    /// </summary>
    [ClientOptionProvider]
    public class LoopBackBehaviorProvider : BaseBehaviorProvider, IOutcomeBasedBehaviorProvider
    {
        /// <summary>
        /// The shown name is "Post Back"; the outcome it reports defaults to "Loop Back to Form".
        /// </summary>
        public const string NAME = "Post Back";

        private string outcomeName = "Loop Back to Form";

        /// <summary>
        /// Hidden from the designer but still sent to the client; setting it raises neither a
        /// property change nor OutcomePathChanged.
        /// </summary>
        [ClientOption]
        [PropertyHidden]
        public string OutcomeName
        {
            get { return this.outcomeName; }
            set { this.outcomeName = value; }
        }

        //Notify of property changes that require updating outcome paths
        public event OutcomePathChangedEventHandler OutcomePathChanged;
    }
}
