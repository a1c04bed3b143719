/*
 * Two sharing modes; NotSynchronized is 0 and so the default value.
 */
namespace CyroTec.Data.DataStore
{
    public enum DataStoreShareMode
    {
        NotSynchronized,
        Synchronized
    }
}
