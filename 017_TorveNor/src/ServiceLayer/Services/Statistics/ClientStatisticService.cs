/*
 * Reads and writes ClientStatistic records through one static ORM instance shared by all callers
 * of the service. Saves are either immediate through Store, with errors logged and swallowed, or
 * queued through AutoBatchInsert, with a 60-second span for the service method and a 5-second span
 * for the static helper.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using System.ServiceModel;

namespace TorveNor.ServiceLayer.Services.Statistics
{
    [RegisterUser]
    [AutoRegisterService("ClientStatisticService", typeof(IClientStatisticService))]
    public class ClientStatisticService : AuthenticatedService , IClientStatisticService
    {
        private static Log log = new Log("ClientStatistics");

        /// <summary>
        /// Resolved through ServicesHolder, which is given a factory that constructs a new
        /// ClientStatisticService when one is needed.
        /// </summary>
        public static IClientStatisticService Instance
        {
            get
            {
                return TorveNor.Utilities.ServicesHolder.GetService<IClientStatisticService>(() => new ClientStatisticService());
            }
        }

		private static ORM<ClientStatistic> orm = new ORM<ClientStatistic>();

        /// <summary>
        /// Returns null when no row has the given entity_id, because the match goes through
        /// FirstOrDefault.
        /// </summary>
        public ClientStatistic GetStatisticsByEntityId(AbstractUserContext userContext, string entityId)
        {
            return (ClientStatistic)orm.Fetch(
                typeof(ClientStatistic), 
                new WhereCondition[]    
                { 
                    new FieldWhereCondition(
                        "entity_id", 
                        QueryMatchType.Equals, 
                        entityId
                    )
                }
            ).FirstOrDefault();
        }

        public ClientStatistic[] GetStatisticsBySessionId(AbstractUserContext userContext, string sessionId)
        {
            var orm = new ORM<ClientStatistic>();
            return orm.Fetch(
                typeof(ClientStatistic),
                new WhereCondition[]{ 
                    new FieldWhereCondition(
                        "session_id", 
                        QueryMatchType.Equals, 
                        sessionId
                    )
                }
            ).Cast<ClientStatistic>().ToArray();
        }
        
        /// <summary>
        /// Returns the EntityId read from the statistic after Store. On any exception it logs a
        /// fixed message without the exception details and returns null instead of throwing.
        /// </summary>
        public string SetClientStatistics(AbstractUserContext userContext, ClientStatistic clientStatistic)
        {
			try
			{
				orm.Store(clientStatistic);
				return clientStatistic.EntityId;
			}
			catch (Exception)
			{
				log.LogErrorFilteredForDuplicates(null, "Error while saving ClientStatistics");
				return null;
			}
        }

        /// <summary>
        /// The two queue methods differ only in the span passed to AutoBatchInsert: 60 seconds here
        /// and 5 seconds in the static QueueClientStats.
        /// </summary>
        public void QueueClientStatistics(AbstractUserContext userContext, ClientStatistic clientStatistic)
        {
			orm.AutoBatchInsert(clientStatistic, TimeSpan.FromSeconds(60));
        }

        public static void QueueClientStats(AbstractUserContext context, ClientStatistic clientStatistic)
        {
			orm.AutoBatchInsert(clientStatistic, TimeSpan.FromSeconds(5));
        }

        /// <summary>
        /// Fetches every ClientStatistic row and casts the result straight to an array.
        /// </summary>
        public ClientStatistic[] LoadAllClientStatistics(AbstractUserContext userContext)
        {
            return (ClientStatistic[])orm.Fetch(typeof(ClientStatistic), false, false);
        }

        /// <summary>
        /// Static immediate save that logs the exception with its details and returns without
        /// rethrowing, so the caller gets no signal that the save failed.
        /// </summary>
        public static void PostClientStatistics(ClientStatistic stat)
        {
			try
			{
				orm.Store(stat);
			}
			catch (Exception ex)
			{
				log.Error(ex, "Error while saving ClientStatistics");
			}
        }
    }
}
