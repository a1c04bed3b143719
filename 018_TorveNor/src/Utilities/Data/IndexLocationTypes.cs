/*
 * Int-backed enum numbered from zero: InStorage 0, InMemory 1, OnDemand 2.
 */
namespace TorveNor.Utilities.Data
{
	public enum IndexLocationTypes : int
	{												
		InStorage,
		InMemory,
		OnDemand,
	}
}
