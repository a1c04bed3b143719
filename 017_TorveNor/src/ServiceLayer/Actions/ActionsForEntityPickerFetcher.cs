/*
 * Turns an id into a new picker header whose favorite reference is that id; the requested type is
 * ignored.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using System;

namespace TorveNor.ServiceLayer.Actions
{
	public class ActionsForEntityPickerFetcher : IPlatformEntityFetcher
	{
		public IPlatformEntity GetPlatformEntity(string id, Type type)
		{
			return new ActionsForEntityPickerHeader()
			{
				FavoriteReferenceId = id,
			};
		}
	}
}
