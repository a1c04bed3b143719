/*
 * Serializable sort direction for query results: ascending or descending.
 */
using System;

namespace TorveNor.Data.ORMapper
{
	[Serializable]
	public enum ORMResultOrder
	{
		Ascending,
		Descending
	}
}
