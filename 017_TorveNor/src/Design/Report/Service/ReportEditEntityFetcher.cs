using TorveNor.ServiceLayer;
using TorveNor.Utilities;

namespace TorveNor.Design.Report.Service
{
    /// <summary>
    /// A class which knows how to hydrate ReportEditEntities for a given sessionId when given an actionweb request.
    /// </summary>
    public class ReportEditEntityFetcher : IPlatformEntityFetcher, IInitializable
    {
        /// <summary>
        /// Builds a new entity from the id on every call, ignoring the requested type; nothing is
        /// cached between requests.
        /// </summary>
        public IPlatformEntity GetPlatformEntity(string id, System.Type type)
        {
            return new ReportEditEntity(id);
        }

        /// <summary>
        /// Registers this fetcher for ReportEditEntity so entity lookups of that type come here.
        /// </summary>
        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(ReportEditEntity), this);
        }
    }
}
