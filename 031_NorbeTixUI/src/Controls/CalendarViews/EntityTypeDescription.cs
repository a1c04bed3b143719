/*
 * Returns the action headers for an entity, given its type name and id.
 */
using TorveNor.ServiceLayer.Actions;

namespace NorbeTix.UI.Controls.CalendarViews
{
	public delegate ActionHeader[] EntityActionsAsyncLoader( string entityTypeName, string entityId );
}
