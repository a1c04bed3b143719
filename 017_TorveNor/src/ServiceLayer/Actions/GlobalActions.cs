/*
 * Keeps actions and action factories that apply to every entity, behind a lazily created shared
 * instance. Registered actions go into two dictionaries keyed by category and name: one for the
 * studio portal and one for everyone else. GetActions picks a dictionary by the user context, then
 * appends whatever each registered factory produces. Clear empties both dictionaries and the
 * factory set.
 */
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Actions
{
	/// <summary>
	/// This static class holds all actions that are "global" and can be added to any entity/platform.
	/// This class is used by the main GetActions method to add actions to the returned list of constructed actions
	/// </summary>
	public class GlobalActions
	{
		private static GlobalActions instance;

		Dictionary<string, BaseActionType> actionById = new Dictionary<string, BaseActionType>();
		Dictionary<string, BaseActionType> actionByIdStudio = new Dictionary<string, BaseActionType>();
		HashSet<IEntityActionFactory> factories = new HashSet<IEntityActionFactory>();

		static Log log = new Log("Actions");

		GlobalActions()
		{

		}

		public static GlobalActions GetInstance()
		{
			if (instance == null)
				instance = new GlobalActions();
			return instance;
		}

		public void RegisterActionFactory(IEntityActionFactory factory)
		{
			if (!factories.Contains(factory))
			{
				factories.Add(factory);
			}
		}

		public void RegisterAction(BaseActionType action, bool onlyForStudio = false)
		{
			if (action == null)
				throw new ArgumentNullException("action");

			if (string.IsNullOrEmpty(action.Name))
				throw new ArgumentException("Name property cannot be null", "action");

			string id = this.MakeId(action.Category, action.Name);
			log.Debug("registering global action {0}", id);
			// Studio-only actions skip the general dictionary, while every action goes into the
			// studio one, so the studio portal sees a superset. Registering the same category and
			// name again replaces the earlier action.
			if (!onlyForStudio)
			{
				actionById[id] = action;
			}
			actionByIdStudio[id] = action;
			log.Debug("global action {0} was successfully registered. Total of registered global actions : {1} ", id, actionById.Count);
		}

		public BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] actionTypes)
		{
			log.Debug("getting all registered global actions");
			List<BaseActionType> nonNullResults = new List<BaseActionType>();
			if (userContext.StudioPortal)
			{
				nonNullResults.AddRange(actionByIdStudio.Values);
			}
			else
			{
				nonNullResults.AddRange(actionById.Values);
			}
			foreach (var factory in factories)
			{
				// A factory that returns null adds nothing; the last two arguments are always
				// passed as null.
				nonNullResults.AddRange(factory.GetActions(userContext, actionTypes, null, null) ?? new BaseActionType[0]);
			}
			return nonNullResults.ToArray();
		}

		public void Clear()
		{
			actionById.Clear();
			actionByIdStudio.Clear();
			factories.Clear();
		}

		private string MakeId(string category, string name)
		{
			if (name == null)
				throw new ArgumentNullException("null");
			// A null category and the name Edit give "|Edit", the same id as an empty category.
			return (category == null ? "" : category) + "|" + name;
		}
	}
}
