/*
 * Serializable Or/And choice for combining query conditions.
 */
using System;

namespace TorveNor.Data.ORMapper
{
	[Serializable]
	public enum QueryConditionType
	{
		Or,
		And
	}
}
