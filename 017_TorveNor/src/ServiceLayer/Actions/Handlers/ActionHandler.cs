/*
 * Base for handler kinds; each subclass names its kind through ActionType.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Actions.Handlers
{
	[DataContract]
	public abstract class ActionHandler
	{
		public abstract EntityActionType ActionType { get; }
	}
}
