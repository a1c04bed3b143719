/*
 * Resolves a country record by name against the shared CountryInfo entity cache, with the service
 * instance obtained through ServicesHolder.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;


namespace TorveNor.ServiceLayer.Services.Organization
{
	[AutoRegisterService("CountryInfoService", typeof(ICountryInfoService))]
	public class CountryInfoService : BaseEntityService<CountryInfo>, ICountryInfoService
	{
		public static ICountryInfoService Instance
		{
			get
			{
				return ServicesHolder.GetService<ICountryInfoService>(() => new CountryInfoService());
			}
		}
		public CountryInfo GetCountryByName(AbstractUserContext userContext, string countryName)
		{
			if (string.IsNullOrEmpty(countryName))
			{
				throw new ArgumentNullException("countryName");
			}
			// Match is exact, case-sensitive string equality on EntityName; yields null when
			// nothing matches and the first in cache order if names repeat.
			return EntityCache<CountryInfo>.GetCache().AllEntities.FirstOrDefault((CountryInfo ci) => ci.EntityName == countryName);
		}
	}
}
