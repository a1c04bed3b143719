/*
 * Four query comparison kinds, numbered 0 to 3 in declaration order.
 */
namespace CyroTec.Data.DataStore
{
    public enum DataStoreQueryType
    {
        Match,
        GreaterThan,
        LessThan,
        Between
    }
}
