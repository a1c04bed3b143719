/*
 * In-memory search filters for accounts, plus a union filter over element types.
 * HostingAccountFilter and SystemAccountFilter leave the database query unchanged: Apply does
 * nothing and ModifiesDatabaseQuery returns false. Each entity is judged only in
 * IsAvailableInResults. AllElementTypesUnionFilter sets eleven element-type filters as the
 * sub-filters of a union filter.
 */
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ServerManagement;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class HostingAccountFilter : IEntitySearchOnServerFilter
    {
        /// <summary>
        /// Holds the same text as this class's namespace and name, so it has to change along with
        /// any rename.
        /// </summary>
        public const string TYPE_FULL_NAME = "TorveNor.ServiceLayer.Services.SearchFilters.HostingAccountFilter";
        private Log log = new Log(typeof(HostingAccountFilter));


        public bool IsAvailableInResults(AbstractEntity entity)
        {
            // Outside the control instance this throws instead of returning false. Because the
            // check comes first, it throws even for entities that are not accounts.
            if (!InstanceService.CurrentInstanceIsControl())
                throw new LoggedException("InstanceUserFilter can be used in Control instance only");

            var account = entity as Account;
            if (account == null)
                return false;
            return InstanceUtility.IsHostingAccount(account);
        }

        public void Apply(Data.ORMapper.CompositeSelectStatement statement)
        {
        }

        public virtual bool ModifiesDatabaseQuery(Data.ORMapper.CompositeSelectStatement statement)
        {
            return false;
        }
    }

    public class SystemAccountFilter : IEntitySearchOnServerFilter
    {
        public const string TYPE_FULL_NAME = "TorveNor.ServiceLayer.Services.SearchFilters.SystemAccountFilter";
        private Log log = new Log(typeof(SystemAccountFilter));
        
        public bool IsAvailableInResults(AbstractEntity entity)
        {
            var account = entity as Account;
            if (account == null)
                return false;
            // Only accounts whose folder ID equals the exact string "ACCOUNTS FOLDER" pass; the
            // comparison is case-sensitive.
            return account.EntityFolderID == "ACCOUNTS FOLDER";
        }

        public void Apply(Data.ORMapper.CompositeSelectStatement statement)
        {
        }

        public virtual bool ModifiesDatabaseQuery(Data.ORMapper.CompositeSelectStatement statement)
        {
            return false;
        }
    }
    public class AllElementTypesUnionFilter : UnionEntitySearchFilter
        {
            public AllElementTypesUnionFilter()
            {
                SubFilters = new BaseEntitySearchIterationFilter[] { 
                    new FormElementTypeFilter()
                    , new EndFormElementTypeFilter()
                    , new CompositeFormElementTypeFilter()
                    , new FlowElementTypeFilter()           
                    , new DiagramTileElementTypeFilter()   
                    , new RuleChainElementTypeFilter()
                    , new TruthTableElementTypeFilter()
                    , new RuleTableElementTypeFilter()
                    , new RuleElementTypeFilter()
                    , new ReportElementTypeFilter()
                    , new PageElementTypeFilter()
                };
            }
        }
}
