/*
 * Pairs one action with the array of entities it applies to; both properties stay settable after
 * construction.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.Utilities.Messaging;

namespace NorbeTix.UI.Actions
{
	internal class MultipleActionInfo
	{
		public BaseActionType Action { get; set; }
		public EntityActionInfo[] Entities { get; set; }

		public MultipleActionInfo( BaseActionType action, EntityActionInfo[] entities )
		{
			Action = action;
			Entities = entities;
		}
	}
}
