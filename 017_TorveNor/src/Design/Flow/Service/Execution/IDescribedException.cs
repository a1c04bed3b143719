/*
 * Exposes an entity's type, id, rich name and rich description.
 */
using System;

namespace TorveNor.Design.Flow.Service.Execution
{
	public interface IDescribedException
	{
		Type GetEntityType();
		string GetEntityId();
		string GetRichName();
		string GetRichDescription();
	}
}
