/*
 * Loads a platform entity from its string id and its Type.
 */
using System;

namespace TorveNor.ServiceLayer
{
	public interface IPlatformEntityFetcher
	{
		IPlatformEntity GetPlatformEntity(string id, Type type);
	}
}
