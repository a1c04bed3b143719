using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;


namespace TorveNor.ServiceLayer.Agent
{
    /// <summary>
    /// An alternate behavior of flows, used for essentially specifying Agent methods, not a sub-flow to run within an agent, but the methods to be executed.
    /// </summary>
    public class AgentFlowBehavior : DefaultFlowBehavior
    {
        /// <summary>
        /// Name is the label shown for this behavior. FavoritesAndRecentKey acts as a stored key,
        /// so changing it can separate the behavior from entries saved under the old key.
        /// </summary>
        public override string Name { get { return "Agent Flow"; } }
        public override string FavoritesAndRecentKey { get { return "AgentFlow"; } }
        /// <summary>
        /// The image path joins a group name and a file name with a pipe character.
        /// </summary>
        public override string CreateGalleryImage => "behavior icons|gear.svg";
    }
}
