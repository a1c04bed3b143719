/*
 * Builds the SQL trigger scripts for a folder-access table. Each override first reads column and
 * table names for type t through the inherited PrepareTriggerParams. It then passes these names to
 * DatabaseDriver.ScriptStorage, which returns the script text.
 */
using TorveNor.Data.ORMapper;
using static TorveNor.Data.ORMapper.DynamicORM;
using System;

namespace TorveNor.ServiceLayer.Services.Folder
{
    public class ORMFolderAccessTriggerAttribute : ORMFolderEntityTriggerAttribute
    {
        /// <summary>
        /// A delete trigger needs only the folder ID column and the access table name, so it uses
        /// the two-output overload.
        /// </summary>
        public override string GetDeleteTrigger(Type t)
        {
            string folderIDColumnName, folderAccessTableName;
            this.PrepareTriggerParams(t, out folderIDColumnName, out folderAccessTableName);
            return DatabaseDriver.ScriptStorage.GetFolderAccessDeleteTrigger(folderIDColumnName, folderAccessTableName);
        }

        /// <summary>
        /// Update and insert triggers take the same four names, adding the subject ID and
        /// permission columns; they differ only in which ScriptStorage method builds the script.
        /// </summary>
        public override string GetUpdateTrigger(Type t)
        {
            string folderIDColumnName, folderAccessTableName, subjectIDColumnName, permissionColumnName;
            this.PrepareTriggerParams(t, out folderIDColumnName, out folderAccessTableName, out subjectIDColumnName, out permissionColumnName);
            return DatabaseDriver.ScriptStorage.GetFolderAccessUpdateTrigger(folderIDColumnName, folderAccessTableName, subjectIDColumnName, permissionColumnName);
        }

        public override string GetAddTrigger(Type t)
        {
            string folderIDColumnName, folderAccessTableName, subjectIDColumnName, permissionColumnName;
            this.PrepareTriggerParams(t, out folderIDColumnName, out folderAccessTableName, out subjectIDColumnName, out permissionColumnName);
            return DatabaseDriver.ScriptStorage.GetFolderAccessInsertTrigger(folderIDColumnName, folderAccessTableName, subjectIDColumnName, permissionColumnName);
        }
    }
}
