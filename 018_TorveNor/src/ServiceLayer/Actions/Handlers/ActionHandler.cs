/*
 * Base for action handlers, each naming the entity action type it serves.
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
