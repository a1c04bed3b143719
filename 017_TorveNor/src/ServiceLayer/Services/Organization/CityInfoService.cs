/*
 * Looks up city records by name or by county, through the orm that BaseEntityService supplies.
 */
using System;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.Organization
{
    [ServiceLayer.Utilities.AutoRegisterService("CityInfoService", typeof(ICityInfoService))]
    public class CityInfoService : BaseEntityService<CityInfo>, ICityInfoService
    {
        public static ICityInfoService Instance => ServicesHolder.GetService<ICityInfoService>(() => new CityInfoService());
        
        /// <summary>
        /// Resolves the county by name first and throws EntityNotFoundException when that yields
        /// nothing. It then queries "county_info" against the county's ID.
        /// </summary>
        public CityInfo[] GetCitiesByCounty(AbstractUserContext userContext, String countyName)
        {
            // First lets get the county
            CountyInfo requestedCounty = CountyInfoService.Instance.GetCountyByName(userContext, countyName);
            if (requestedCounty == null)
            {
                throw new EntityNotFoundException($"County Info for '{countyName}' could not be found");
            }

            return orm.Fetch(new FieldWhereCondition("county_info", QueryMatchType.Equals, requestedCounty.CountyID));
        }

        public CityInfo GetCityByName(AbstractUserContext userContext, String cityName)
        {
            if (string.IsNullOrEmpty(cityName))
            {
                throw new ArgumentNullException(nameof(cityName));
            }

            CityInfo[] fetch = orm.Fetch(new FieldWhereCondition("entity_name", QueryMatchType.Equals, cityName));
            // A name matches only when exactly one row has it; no match and duplicate names both
            // return null.
            if (fetch != null && fetch.Length == 1)
            {
                return fetch[0];
            } 
            return null;
        }
    }
}
