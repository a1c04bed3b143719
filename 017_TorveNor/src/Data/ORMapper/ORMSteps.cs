/*
 * Exposes transaction control as static steps registered under Database and Transaction. All of
 * them share one static DynamicORM instance and tag each call with "FlowStep", so a transaction
 * started here is ended by CommitTransaction or RollbackTransaction.
 */
using System.Data;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Data.ORMapper
{
    [ShapeImageAndColorProvider(null, "flow step images|database.svg")]
    [AutoRegisterMethodsOnClass(true, "Database", "Transaction")]
    public static class ORMSteps
    {
        private static DynamicORM orm = new DynamicORM();

        /// <summary>
        /// Uses ReadCommitted isolation when no level is given.
        /// </summary>
        public static void StartTransaction(IsolationLevel isolationLevel = IsolationLevel.ReadCommitted)
        {
            orm.StartTransaction(isolationLevel, "FlowStep");
        }

        
        public static void CommitTransaction()
        {
            orm.Commit("FlowStep");
        }
        
        public static void RollbackTransaction()
        {
            orm.Rollback("FlowStep");
        }
        
        public static bool InTransaction()
        {
            return orm.InTransaction();
        }

    }
}
