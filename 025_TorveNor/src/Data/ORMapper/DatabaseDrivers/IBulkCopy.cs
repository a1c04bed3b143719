/*
 * Bulk-loads a DataTable into a destination table; CanApplyBulkCopy takes the same target
 * arguments to test beforehand.
 */
using System.Data;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    public interface IBulkCopy
    {
        void BulkCopy(string connectionString, string destinationTableName, DataTable sourceTable, BulkCopyOptions options);

        bool CanApplyBulkCopy(string connectionString, string destinationTableName, BulkCopyOptions options);
    }
}
