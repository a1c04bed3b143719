/*
 * Records error assignments for a failed column type check or for database startup failures.
 */
namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    public interface IDatabaseFailureErrorHandler
    {
        void CreateCheckTypeFailureErrorAssignment(CheckTypeColumnErrorInfo errorInfo);
        void CreateDatabaseStartupFailureErrorAssignments();
    }
}
