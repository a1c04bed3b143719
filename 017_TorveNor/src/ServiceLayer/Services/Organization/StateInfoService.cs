/*
 * Entity service for StateInfo whose lookups read the in-memory EntityCache<StateInfo> instead of
 * querying the store. Each lookup rejects a null or empty argument with ArgumentNullException,
 * then compares with ==, which is ordinal and case-sensitive, so "texas" does not match "Texas".
 */
using System;
using System.Data;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;


namespace TorveNor.ServiceLayer.Services.Organization
{
    [AutoRegisterService("StateInfoService", typeof(IStateInfoService))]
    public class StateInfoService : BaseEntityService<StateInfo>, IStateInfoService
    {
        public static IStateInfoService Instance
        {
            get
            {
                return ServicesHolder.GetService<IStateInfoService>(() => new StateInfoService());
            }
        }

        public StateInfo[] GetStatesByCountry(AbstractUserContext userContext, string countryName)
        {
            // An empty string is reported with ArgumentNullException too, not ArgumentException.
            if (string.IsNullOrEmpty(countryName))
                throw new ArgumentNullException("countryName");

            // Returns every cached state whose CountryName equals countryName, and an empty array
            // when none do.
            return EntityCache<StateInfo>.GetCache().AllEntities.Where(si => si.CountryName == countryName).ToArray();
        }

        public StateInfo GetStateByName(AbstractUserContext userContext, string stateName)
        {
            if (string.IsNullOrEmpty(stateName))
                throw new ArgumentNullException("stateName");

            // Returns the first match in cache order when several states share a name, and null
            // when none match.
            return EntityCache<StateInfo>.GetCache().AllEntities.FirstOrDefault(si => si.EntityName == stateName);
        }

        public StateInfo GetStateByCode(AbstractUserContext userContext, string stateCode)
        {
            if (string.IsNullOrEmpty(stateCode))
                throw new ArgumentNullException("stateCode");

            // Exact, case-sensitive code match; the first cached match is returned, or null.
            return EntityCache<StateInfo>.GetCache().AllEntities.FirstOrDefault(si => si.StateCode == stateCode);
        }

    }
}
