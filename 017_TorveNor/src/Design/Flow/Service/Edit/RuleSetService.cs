/*
 * Reads RuleSetResultData records for a rule set results folder from the entity cache. The latest
 * and intercepted queries both filter GetAllResults, so they share its argument checks and
 * exceptions.
 */
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;using Decisions.FlowSets;using TorveNor.Design.Flow.RuleSet;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Service.Edit
{
	[AutoRegisterService("RuleSetService", typeof(IRuleSetService)), RegisterUser]
	public class RuleSetService : IRuleSetService
	{
		/// <summary>
		/// Accessor for the cached RuleSetService instance registered with the ServicesHolder.
		/// </summary>
		public static IRuleSetService Instance
		{
			get
			{
				// Registers a new instance on first access, so later calls get the same registered
				// service.
				if (!ServicesHolder.ContainsService(typeof(IRuleSetService))) ServicesHolder.RegisterService(typeof(IRuleSetService), new RuleSetService());
				return ServicesHolder.GetService<IRuleSetService>();
			}
		}

		public RuleSetResultData[] GetAllResults(AbstractUserContext userContext, string resultFolderId)
		{
			if (String.IsNullOrEmpty(resultFolderId)) throw new ArgumentNullException("resultFolderId");
			// A null or empty id throws ArgumentNullException before the folder type is checked; a
			// folder that is not a rule set results folder throws a plain Exception.
			if (!RuleSetUtility.IsRuleSetResultsFolder(resultFolderId)) throw new Exception("The provided folder must be a Flow/Rule Set folder");

			return EntityCache<RuleSetResultData>.GetCache().AllEntities.Where(result => result.EntityFolderID == resultFolderId).ToArray();
		}

		public RuleSetResultData GetLatestResult(AbstractUserContext userContext, string resultFolderId)
		{
			// Returns null when the folder has no results.
			return this.GetAllResults(userContext, resultFolderId).OrderByDescending(result => result.CreatedOnDate).FirstOrDefault();
		}

		public RuleSetResultData[] GetInterceptedResults(AbstractUserContext userContext, string resultFolderId)
		{
			// Keeps the cache's order for results in the intercepted state; an empty folder gives
			// an empty array.
			return this.GetAllResults(userContext, resultFolderId).Where(result => result.IsInterceptedState).ToArray();
		}
	}
}
