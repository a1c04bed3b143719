using TorveNor.ServiceLayer;

namespace TorveNor.Data.ORMapper
{
    /// <summary>
    /// This class will provide us an abstraction between the implementation of the upsert statement and the upstart statement methoced for specific database drivers.
    /// </summary>
    public class UpsertStatementFactory
    {
        /// <summary>
        /// This method return the type of Upsert which can be execute on the current database.
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static UpsertStatement GetStatement(IORMEntity entity, string tableName)
        {
            // Merge is used only when the setting asks for it and the current driver supports it;
            // otherwise the insert-or-update form decides by whether the entity is new.
            if (Settings.GetSettings().ORMSaveByMerge && DynamicORM.DatabaseDriver.CanBeSavedByMerge)
                return new AuditMergeStatement(entity, tableName);
            else
                return new AuditInsertOrUpdateStatement(entity, tableName, entity.IsNew());
        }
    }
}
