/*
 * Builds database trigger scripts for folder tables. Each method gets table and field names from
 * PrepareTriggerParams and passes them to the database driver's script storage for insert, update
 * or delete. The delete trigger also receives a map from the RecentItem and Favorite table names
 * to the column in each that refers to the folder: folder_id and reference_id.
 */
using TorveNor.Data.ORMapper;
using static TorveNor.Data.ORMapper.DynamicORM;
using System;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Services.Folder
{
    public class ORMFolderTrigger : ORMFolderEntityTriggerAttribute
    {
        public override string GetTypeShortNameFieldOrValue(Type t)
        {
            // Always returns the column name "folder_type_name", whatever type is passed.
            return "folder_type_name";
        }

        public override string GetDeleteTrigger(Type t)
        {
            string tableName;
            string keyFieldName;
            PrepareTriggerParams(t, out tableName, out keyFieldName);
            var relationMap = new Dictionary<string, string>();
            var orm = new ORM<RecentItem>();
            // The table names come from each type's ORMEntity attribute rather than fixed strings,
            // so they follow the entity mapping.
            relationMap.Add(ORMEntityAttribute.Of(typeof(RecentItem)).GetTableName(typeof(RecentItem)), "folder_id");
            var orm2 = new ORM<Favorite>();
            relationMap.Add(ORMEntityAttribute.Of(typeof(Favorite)).GetTableName(typeof(Favorite)), "reference_id");
            return DatabaseDriver.ScriptStorage.GetFolderDeleteTrigger(tableName, keyFieldName, relationMap);
        }

        public override string GetUpdateTrigger(Type t)
        {
            string tableName;
            string keyFieldName;
            string typeFieldName;
            string typeFullName;
            PrepareTriggerParams(t, out tableName, out keyFieldName, out typeFieldName, out typeFullName);
            return DatabaseDriver.ScriptStorage.GetFolderUpdateTrigger(tableName, keyFieldName, typeFieldName, typeFullName);
        }

        public override string GetAddTrigger(Type t)
        {
            string tableName;
            string keyFieldName;
            string typeFieldName;
            string typeFullName;
            PrepareTriggerParams(t, out tableName, out keyFieldName, out typeFieldName, out typeFullName);
            return DatabaseDriver.ScriptStorage.GetFolderInsertTrigger(tableName, keyFieldName, typeFieldName, typeFullName);
        }
    }

}
