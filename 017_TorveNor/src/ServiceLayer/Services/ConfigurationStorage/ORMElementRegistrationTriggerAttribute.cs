/*
 * Builds the database trigger SQL for element registration tables, choosing the script by the type
 * of the active database driver.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    public class ORMElementRegistrationTriggerAttribute : ORMFolderEntityTriggerAttribute
    {
        public override string GetTypeShortNameFieldOrValue(Type t)
        {
            // Returns the same column name whatever type is passed.
            return "element_registration_type_name";
        }

        public override string GetDeleteTrigger(Type t)
        {
            string tableName;
            string idField;
            PrepareTriggerParams(t, out tableName, out idField);

            string output = string.Empty;
            // For MSSQL, the generic folder-entity delete trigger is extended with a statement
            // that deletes element_configuration_data rows whose component_config_data_id matches
            // a deleted row's component_registration_data_id.
            if (DynamicORM.DatabaseDriver is MSSQLDatabaseInterface)
            {
                output = DynamicORM.DatabaseDriver.ScriptStorage.GetFolderEntityDeleteTrigger(tableName, idField);
                output += Environment.NewLine + "DELETE [element_configuration_data] FROM [element_configuration_data], deleted WHERE [element_configuration_data].[component_config_data_id] = deleted.[component_registration_data_id];";
            }
            else if (DynamicORM.DatabaseDriver is PostgreSqlDatabase)
            {
                // PostgreSQL uses the dedicated element registration script from the driver's
                // script storage. Any other driver gets an empty string.
                output = DynamicORM.DatabaseDriver.ScriptStorage.GetElementRegistrationDeleteTrigger(tableName, idField);
            }
            return output;
        }
    }
}
