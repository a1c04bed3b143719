/*
 * Account-specific delete trigger: it derives table and instance column names from the entity
 * type, then asks the database driver's script storage for the matching script.
 */
using TorveNor.Data.ORMapper;
using static TorveNor.Data.ORMapper.DynamicORM;
using System;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    public class ORMAccountTriggerAttribute : ORMFolderEntityTriggerAttribute
    {
        public override string GetDeleteTrigger(Type t)
        {
            string tableName = null;
            string instanceColumnName = null;
            // Both names are out parameters filled by the base helper; the nulls above only
            // satisfy definite assignment.
            PrepareTriggerParams(t, out tableName, out instanceColumnName);

            return DatabaseDriver.ScriptStorage.GetAccountDeleteTrigger(tableName, instanceColumnName);
        }
    }
}
