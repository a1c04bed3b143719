/*
 * Serializable choice of what to refresh after an action, from nothing up to both the tree and the
 * owning folder.
 */
using System;

namespace TorveNor.ServiceLayer.Actions
{
	[Serializable]
	public enum ActionRefreshScope
	{
		None,
		Self,
		OwningFolder,
		Tree,
		TreeAndOwningFolder
	}
}
