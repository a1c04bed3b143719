/*
 * Answers county lookups by state, by name, or by both, each filtering all entities of the
 * CountyInfo entity cache; the instance comes from ServicesHolder.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;


namespace TorveNor.ServiceLayer.Services.Organization
{
	[AutoRegisterService("CountyInfoService", typeof(ICountyInfoService))]
	public class CountyInfoService : BaseEntityService<CountyInfo>, ICountyInfoService
	{
		public static ICountyInfoService Instance
		{
			get
			{
				return ServicesHolder.GetService<ICountyInfoService>(() => new CountyInfoService());
			}
		}
		public CountyInfo[] GetCountiesByState(AbstractUserContext userContext, string stateName)
		{
			if (string.IsNullOrEmpty(stateName))
			{
				throw new ArgumentNullException("stateName");
			}
			// Returns an empty array, not null, when no county has this exact StateName.
			return EntityCache<CountyInfo>.GetCache().AllEntities.Where((CountyInfo ci) => ci.StateName == stateName).ToArray();
		}
		public CountyInfo GetCountyByName(AbstractUserContext userContext, string countyName)
		{
			if (string.IsNullOrEmpty(countyName))
			{
				throw new ArgumentNullException("countyName");
			}
			// If several states share a county name, only the first in cache order is returned.
			return EntityCache<CountyInfo>.GetCache().AllEntities.FirstOrDefault((CountyInfo ci) => ci.EntityName == countyName);
		}
		public CountyInfo GetCountyByStateAndName(AbstractUserContext userContext, string stateName, string countyName)
		{
			// Unlike the other lookups there is no empty-string check, so a null argument matches
			// counties whose field is null, and no match yields null.
			return EntityCache<CountyInfo>.GetCache().AllEntities.FirstOrDefault((CountyInfo ci) => ci.EntityName == countyName && ci.StateName == stateName);
		}
	}
}
