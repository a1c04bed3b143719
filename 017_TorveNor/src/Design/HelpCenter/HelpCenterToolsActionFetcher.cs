/*
 * Initialize registers this fetcher for HelpCenterTools, and every lookup gets a new
 * HelpCenterTools whatever the id or type.
 */
using TorveNor.ServiceLayer;

namespace TorveNor.Design.HelpCenter
{
    public class HelpCenterToolsActionFetcher : IPlatformEntityFetcher, IInitializable
    {
        public IPlatformEntity GetPlatformEntity(string id, System.Type type)
        {
            return new HelpCenterTools();
        }
    
        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(HelpCenterTools), this);
        }
    }
}
