/*
 * Serializable search modes: Contains, Matches, Type or Name, with Contains as the default value
 * 0.
 */
using System;

namespace TorveNor.ServiceLayer.Actions
{
	[Serializable]
	public enum ActionSearchType
	{
		Contains,
		Matches,
		Type,
		Name
	}
}
