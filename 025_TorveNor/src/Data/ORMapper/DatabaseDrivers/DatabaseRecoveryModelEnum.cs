/*
 * Recovery model choices a driver can set on a database: simple or full.
 */
namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    public enum DatabaseRecoveryModelEnum
    {
        Simple,
        Full,
    }
}
