/*
 * Looks up a RuleAuditHistory by id through a new ORM instance and returns a NamedNullEntity
 * reading "Could not find audit data" when none is found. Initialize registers this fetcher for
 * that type with the shared PlatformEntityFetcher.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    public class RuleAuditHistoryFetcher : IPlatformEntityFetcher, IInitializable
    {
        public IPlatformEntity GetPlatformEntity(string id, System.Type type)
        {
            ORM<RuleAuditHistory> orm = new ORM<RuleAuditHistory>();
            IPlatformEntity platformEntity = orm.Fetch(id, false, false);
            return platformEntity ?? new NamedNullEntity("Could not find audit data");
        }

        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(RuleAuditHistory), this);
        }
    }
}
