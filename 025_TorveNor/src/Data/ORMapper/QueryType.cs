/*
 * Serializable choice between matching all conditions or any of them.
 */
using System;

namespace TorveNor.Data.ORMapper
{
	[Serializable]
	public enum QueryType
	{
		All,
		Any
	}
}
