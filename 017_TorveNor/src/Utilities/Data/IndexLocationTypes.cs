/*
 * Where an index lives: in storage (0), in memory (1) or on demand (2).
 */
namespace TorveNor.Utilities.Data
{
    public enum IndexLocationTypes
    {
        InStorage = 0,
        InMemory = 1,
        OnDemand = 2,
    }
}
