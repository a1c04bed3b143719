using TorveNor.ServiceLayer.Services.ContextData;
using System;

namespace TorveNor.ServiceLayer.Actions
{
	public class ActionsForActionHeaderFetcher : IPlatformEntityFetcher
	{
		public IPlatformEntity GetPlatformEntity(string id, Type type)
		{
			// The id is the action reference id built by ActionHeader.BuildActionReferenceId.
			return new ActionsForActionHeader()
			{
				FavoriteReferenceId = id,
			};
		}
	}
}
