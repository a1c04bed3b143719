/*
 * Decides when two actions count as the same: their names and categories must match, and for each
 * of the Silverlight and CLI handler kinds present in the array given at construction, their
 * handlers of that kind must match too.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Actions
{
	public class BaseActionTypeComparer : IEqualityComparer<BaseActionType>
	{
		private readonly EntityActionType[] actionTypes;

		public BaseActionTypeComparer(EntityActionType[] actionTypes)
		{
			this.actionTypes = actionTypes;
		}

		public bool Equals(BaseActionType x, BaseActionType y)
		{
			if (x.Name == y.Name && x.Category == y.Category)
			{
				// With an array holding only CLI, two actions that differ only in their
				// Silverlight handler still count as equal.
				if (actionTypes.Contains(EntityActionType.Silverlight) && x.SilverLightActionHandler != y.SilverLightActionHandler)
				{
					return false;
				}

				if (actionTypes.Contains(EntityActionType.CLI) && x.CLIActionHandler != y.CLIActionHandler)
				{
					return false;
				}

				return true;
			}
			return false;
		}

		/// <summary>
		/// Hashes on name and category, which any two actions this comparer calls equal share.
		/// </summary>
		public int GetHashCode(BaseActionType obj)
		{
			return Tuple.Create(obj.Name, obj.Category).GetHashCode();
		}
	}
}
