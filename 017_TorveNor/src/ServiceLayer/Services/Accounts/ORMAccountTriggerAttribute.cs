using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DynamicORM.DatabaseDriver;
using System;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    public class ORMAccountTriggerAttribute : ORMFolderEntityTriggerAttribute
    {
        /// <summary>
        /// Supplies the account-specific delete trigger script, built from the table and instance
        /// column of type t.
        /// </summary>
        public override string GetDeleteTrigger(Type t)
        {
            string tableName = null;
            string instanceColumnName = null;
            PrepareTriggerParams(t, out tableName, out instanceColumnName);

            return ScriptStorage.GetAccountDeleteTrigger(tableName, instanceColumnName);
        }
    }
}
