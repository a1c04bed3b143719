/*
 * Builds Oracle SQL and PL/SQL text for the mapper: data-dictionary queries for tables, views,
 * columns, keys, procedures and triggers; DDL for tables, columns, indexes and constraints; and
 * triggers that copy entity and folder rows into entity_header_data. The methods only assemble and
 * return strings, and none of them runs SQL. Most trigger builders fill the private static
 * templates at the end of the class and pass their trigger names through GetIdentifierName to keep
 * them within 30 characters. The folder triggers come in sets: a statement-level BEFORE trigger
 * empties a statefolder_pkg collection, row-level triggers append rowids to it, and a
 * statement-level AFTER trigger walks it and calls stored procedures. Several members return an
 * empty string or throw NotImplementedException.
 */
#nullable enable
using TorveNor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Text;
using System.Linq;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    /// <summary>
    /// The class keeps no per-call state. Apart from the log field, all of its data sits in static
    /// template strings, so each method's output depends only on its arguments.
    /// </summary>
    internal class OracleScriptStorage : IScriptStorage
    {
        /// <summary>
        /// Returns the row-trigger prefix for the incoming column values. This is the same :new
        /// prefix that every trigger template below uses to read the inserted or updated row.
        /// </summary>
        public string GetAliasInsertedTable() { return ":new"; }
        /// <summary>
        /// Both arguments are ignored. The trigger name, the table entity_assignment and the key
        /// assignment_id are fixed in the text, so the trigger removes the entity_header_data row
        /// whose id equals the deleted row's assignment_id.
        /// </summary>
        public string GetAssignmentDeleteTrigger(string tableName, string pkName)
        {

            return "CREATE OR REPLACE  TRIGGER entity_assignment_DT AFTER DELETE ON entity_assignment" + System.Environment.NewLine +
                   "    FOR EACH ROW" + System.Environment.NewLine +
                   "BEGIN" + System.Environment.NewLine +
                   "     DELETE FROM entity_header_data" + 
                   "  WHERE entity_header_data.id = :old.assignment_id;" + System.Environment.NewLine +
                   "END;";
        }
        /// <summary>
        /// The trigger is assembled from the shared begin, body and end templates. The begin
        /// template takes {0} as the trigger name and {1} as the table, while the body template
        /// numbers from {0} as the table, so tableName is passed to both.
        /// </summary>
        public string GetAssignmentUpdateTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName)
        {
            // With tableName "entity_assignment" the name is "entity_assignment_AIUT_R", which is
            // 24 characters and so is left unshortened.
            string triggerName = GetIdentifierName(tableName, "AIUT_R");
            // The trailing backslash line follows the END; of the trigger, the same marker this
            // class places between consecutive CREATE statements inside a single returned string.
            return string.Format(UPDATE_INSERT_ENTITY_FOLDER_TRIGGER_BEGIN_TEMPLATE, triggerName, tableName) + System.Environment.NewLine +
                string.Format(UPDATE_INSERT_ENTITY_FOLDER_TRIGGER_BODY_TEMPLATE, tableName, pkName, entityTypeName, entityTypeShortName) + System.Environment.NewLine +
                UPDATE_INSERT_ENTITY_FOLDER_TRIGGER_END_TEMPLATE + System.Environment.NewLine +
                "\\\n";
        }
        /// <summary>
        /// The trigger built by GetAssignmentUpdateTrigger already fires on INSERT as well as on
        /// UPDATE.
        /// </summary>
        public string GetAssignmentInsertTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName)
        {
            return ""; 
        }

        /// <summary>
        /// Builds one row-level AFTER DELETE trigger. It first deletes the folder's
        /// entity_header_data row and then the rows that refer to the folder in each listed table.
        /// It ends with the folder_parent_xref rows. Every statement keys on :old.folder_id, not on
        /// pkName.
        /// </summary>
        public string GetFolderDeleteTrigger(string tableName, string pkName, Dictionary<string, string> ref_tables)
        {
            // Uses the suffix "DT", the same suffix used by the entity and folder-access delete
            // triggers. Different tables still get distinct names because the table name comes
            // first.
            string triggerName = GetIdentifierName(tableName, "DT");
            string trigger =  string.Format(@"CREATE OR REPLACE TRIGGER {0} AFTER DELETE ON {1}" + System.Environment.NewLine + 
                @"    FOR EACH ROW ", triggerName, tableName) + System.Environment.NewLine +
                "BEGIN" + System.Environment.NewLine +
                "   DELETE FROM entity_header_data WHERE entity_header_data.id = :old.folder_id;" + System.Environment.NewLine;
            // Each key in ref_tables is a table name and its value is the column holding the
            // folder id. For example, {"t1": "c1"} adds "DELETE FROM t1 WHERE
            // t1.c1=:old.folder_id;". An empty dictionary adds nothing, and a null dictionary
            // throws NullReferenceException at Keys.
            foreach (string tableantrie in ref_tables.Keys)
            {
                trigger += string.Format("DELETE FROM {0} WHERE {0}.{1}=:old.folder_id;", tableantrie, ref_tables[tableantrie])+System.Environment.NewLine;
            }

                // The cross-reference rows are removed in both directions, both where the deleted
                // folder is the folder and where it is the child. This leaves no xref row pointing
                // at the deleted id.
                trigger += "    DELETE FROM folder_parent_xref WHERE folder_id = :old.folder_id OR child_folder_id = :old.folder_id;" + System.Environment.NewLine
                    + "END;";
                  
          
            return trigger;
        }
        

        /// <summary>
        /// Returns three triggers joined by backslash lines. They are a row-level AFTER UPDATE
        /// trigger (AUT_R), a statement-level BEFORE UPDATE trigger (BUT) and a statement-level
        /// AFTER UPDATE trigger (AUT). Oracle fires them in this order: before-statement, then each
        /// row, then after-statement. So the collections are emptied, then filled with one rowid
        /// per qualifying row, then walked once. The walk reads entity_folder by rowid, which a
        /// row-level trigger on that same table is not allowed to query.
        /// </summary>
        public string GetFolderUpdateTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName)
        {
            // AUT_R is the per-row part. Its header is written by hand below as AFTER UPDATE only,
            // instead of the shared UPDATE OR INSERT begin template.
            string triggerName = GetIdentifierName(tableName, "AUT_R");
            
            string trigger =
                string.Format(
                    "CREATE OR REPLACE TRIGGER {0}" + System.Environment.NewLine +
                    @"AFTER UPDATE" + System.Environment.NewLine + 
                    @"    ON {1}" + System.Environment.NewLine +
                    @"    FOR EACH ROW " + System.Environment.NewLine +
                    @"BEGIN ", triggerName, tableName) + System.Environment.NewLine;
             
             
            // Keeps the entity_header_data copy of the folder current with the same merge that the
            // insert triggers use. The table, key and type-name arguments fill the body template's
            // {0} to {3}.
            trigger +=  string.Format(UPDATE_INSERT_ENTITY_FOLDER_TRIGGER_BODY_TEMPLATE, tableName, pkName, entityTypeName, entityTypeShortName)+ 
                System.Environment.NewLine; 
            // Detects a move, including a change between null and non-null in either direction,
            // because a plain != is not true when either side is NULL. For example, 5 to NULL
            // fails the first comparison and is caught by the last clause.
            trigger +=  @"IF (:old.entity_folder_id != :new.entity_folder_id OR (:old.entity_folder_id is null AND :new.entity_folder_id is not null)"+ 
                @" OR (:old.entity_folder_id is not null AND :new.entity_folder_id is null) ) THEN" +    System.Environment.NewLine ;
            // Appending at count+1 keeps the collection dense from 1 to n, which the "for i in 1
            // .. count" loop in the AUT trigger relies on. It only stays dense because BUT resets
            // the collection to empty before each statement.
            trigger +=  "   statefolder_pkg.movedFolders( statefolder_pkg.movedFolders.count+1 ) := :new.rowid;" + System.Environment.NewLine ;
            trigger += "END IF;"+ System.Environment.NewLine ;
            // Queues the folder when inheritance is switched off or changed, or when the folder
            // moves. For example, inherit_permissions going from 1 to NULL qualifies only through
            // the first clause, since NULL <> 1 is not true. Going from NULL to a non-null folder
            // id qualifies through the last clause.
            trigger +=  "IF " + System.Environment.NewLine +
                        @"((:new.inherit_permissions = 0 OR :new.inherit_permissions IS NULL) AND :old.inherit_permissions = 1) OR" + System.Environment.NewLine +
                        @" (:new.inherit_permissions <> :old.inherit_permissions) OR" + System.Environment.NewLine + 
                       @"            (:old.entity_folder_id <> :new.entity_folder_id OR (:old.entity_folder_id IS NULL AND :new.entity_folder_id IS NOT NULL))"+ System.Environment.NewLine +
                       @"THEN" + System.Environment.NewLine +
                       @"   statefolder_pkg.updatedFolders( statefolder_pkg.updatedFolders.count+1 ) := :new.rowid;" + System.Environment.NewLine +
                       @"END IF;"+ System.Environment.NewLine;
            // A security_folder_id change, or a change from null to non-null, puts the rowid into
            // a third collection, changedSecurityFolders, which BUT also resets.
            trigger +=  "IF (:old.security_folder_id <> :new.security_folder_id OR" + System.Environment.NewLine +
                        "    (:old.security_folder_id is null and  :new.security_folder_id is not null))" + System.Environment.NewLine +
                        @"THEN" + System.Environment.NewLine +
                        @"   statefolder_pkg.changedSecurityFolders( statefolder_pkg.changedSecurityFolders.count+1 ) := :new.rowid;" + System.Environment.NewLine +
                        @"END IF;" + System.Environment.NewLine; 
            // Closes the row-level trigger opened with BEGIN after the header.
            trigger +=
                            UPDATE_INSERT_ENTITY_FOLDER_TRIGGER_END_TEMPLATE + System.Environment.NewLine;
            // The backslash line separates the row trigger from the BEFORE UPDATE trigger that
            // follows in the same string.
            trigger +=
                            "\\\n";
            // BUT has no FOR EACH ROW, so it runs once per UPDATE statement. It clears all three
            // package collections, so that rowids from an earlier statement are never processed
            // again.
            triggerName = GetIdentifierName(tableName, "BUT");
            trigger +=
                            string.Format(@"create or replace" + System.Environment.NewLine +
                            @"trigger {0}" + System.Environment.NewLine +
                            @"    before update on {1}" + System.Environment.NewLine +
                            @"    begin" + System.Environment.NewLine +
                            @"       statefolder_pkg.movedFolders := statefolder_pkg.empty;" + System.Environment.NewLine +
                            @"       statefolder_pkg.updatedFolders := statefolder_pkg.empty;" + System.Environment.NewLine +
                            @"       statefolder_pkg.changedSecurityFolders := statefolder_pkg.empty;" + System.Environment.NewLine +
                            @"    end;    ",triggerName, tableName)+System.Environment.NewLine;
            trigger +=
                            "\\\n";
            // AUT also runs once per statement, after all row triggers. It looks each queued rowid
            // up in entity_folder to recover the folder id and parent id. It then calls
            // ReviseFolderParentByMoveFolder for moved folders, and RebuildUseInSecurityForFolder
            // followed by RebuildACRForSecurityChildren for updated folders.
            triggerName = GetIdentifierName(tableName, "AUT");
            trigger +=
                            string.Format(@"create or replace trigger {0}" + System.Environment.NewLine +
                            @"after update on {1}" + System.Environment.NewLine +
                            @"declare " + System.Environment.NewLine +
                            @"cur_id varchar2(254);" + System.Environment.NewLine +
                            @"parent_id varchar2(254);" + System.Environment.NewLine +
                            @"begin" + System.Environment.NewLine +
                            @"         for i in 1 .. statefolder_pkg.movedFolders.count loop" + System.Environment.NewLine +
                            @"          select folder_id, entity_folder_id into cur_id, parent_id  " + System.Environment.NewLine +
                            @"          from entity_folder where rowid = statefolder_pkg.movedFolders(i); " + System.Environment.NewLine +
                            @"               ReviseFolderParentByMoveFolder(cur_id, parent_id);" + System.Environment.NewLine +
                            @"         end loop;" + System.Environment.NewLine +
                            @"         for i in 1 .. statefolder_pkg.updatedFolders.count loop" + System.Environment.NewLine +
                            @"          select folder_id into cur_id  " + System.Environment.NewLine +
                            @"          from entity_folder where rowid = statefolder_pkg.updatedFolders(i); " + System.Environment.NewLine +
                            @"          RebuildUseInSecurityForFolder(cur_id);" + System.Environment.NewLine +
                            @"          RebuildACRForSecurityChildren(cur_id);" + System.Environment.NewLine +
                            @"         end loop;" + System.Environment.NewLine +
                            @"end; ", triggerName, tableName) + System.Environment.NewLine;
            return trigger;
        }
        /// <summary>
        /// Uses the same three-part pattern as the update triggers with a single collection,
        /// newFolders. AIT_R merges the header row and queues the rowid, BIT empties the collection
        /// before each INSERT statement, and AIT calls ReviseFolderParentForNewFolder for each
        /// queued folder.
        /// </summary>
        public string GetFolderInsertTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName)
        {

            string triggerName = GetIdentifierName(tableName, "AIT_R");
            // The rowid assignment is appended directly before the END; of AIT_R with no line
            // break. The result is still a single valid statement sequence, since PL/SQL does not
            // need line breaks between statements.
            string trigger =
                string.Format(
                    "CREATE OR REPLACE TRIGGER {0}" + System.Environment.NewLine +
                    @"AFTER INSERT" + System.Environment.NewLine +
                    @"    ON {1}" + System.Environment.NewLine +
                    @"    FOR EACH ROW " + System.Environment.NewLine +
                    @"BEGIN ", triggerName, tableName)+System.Environment.NewLine +
                string.Format(UPDATE_INSERT_ENTITY_FOLDER_TRIGGER_BODY_TEMPLATE, tableName, pkName, entityTypeName, entityTypeShortName) +
                System.Environment.NewLine +
                string.Format(@"statefolder_pkg.newFolders( statefolder_pkg.newFolders.count+1 ) := :new.rowid;") +
                UPDATE_INSERT_ENTITY_FOLDER_TRIGGER_END_TEMPLATE + System.Environment.NewLine+
                "\\\n";

            // BIT is a statement-level trigger, so newFolders is reset once per INSERT statement,
            // not once per row. A multi-row insert therefore collects every new folder before AIT
            // runs.
            triggerName = GetIdentifierName(tableName, "BIT");
            trigger += string.Format(
                     "create or replace" + System.Environment.NewLine +
                     "trigger {0}" + System.Environment.NewLine +
                    @"    before insert on {1}" + System.Environment.NewLine +
                     "    begin" + System.Environment.NewLine +
                    @"       statefolder_pkg.newFolders := statefolder_pkg.empty;" + System.Environment.NewLine +
                    @"    end;    " , triggerName, tableName) + System.Environment.NewLine +
            "\\\n";
            // AIT reads folder_id from entity_folder by the queued rowid, whichever table name was
            // passed. The rowids therefore have to come from entity_folder rows.
            triggerName = GetIdentifierName(tableName, "AIT");
            trigger +=
                string.Format(@"create or replace trigger {0}" + System.Environment.NewLine +
                @"after insert on {1}" + System.Environment.NewLine +
                @"declare " + System.Environment.NewLine +
                @"cur_id varchar2(254);" + System.Environment.NewLine +
                @"begin" + System.Environment.NewLine +
                @"         for i in 1 .. statefolder_pkg.newFolders.count loop" + System.Environment.NewLine +
                @"          select folder_id into cur_id  " + System.Environment.NewLine +
                @"          from entity_folder where rowid = statefolder_pkg.newFolders(i); " + System.Environment.NewLine +
                @"          ReviseFolderParentForNewFolder(cur_id);" + System.Environment.NewLine +
                @"         end loop;" + System.Environment.NewLine +
                @"end; ", triggerName, tableName) + System.Environment.NewLine;
            return trigger;
        }
        /// <summary>
        /// Row-level AFTER DELETE trigger. It removes the header row keyed on pkName and queues the
        /// rowid of the parent entity_folder row into newFolders. When this trigger sits on the
        /// same table as the triggers from GetFolderAccessInsertTrigger, that table's BIUDT and
        /// AIUDT triggers also fire on delete, so they reset and walk the collection.
        /// </summary>
        public string GetFolderAccessDeleteTrigger(string tableName, string pkName)
        {

            // Shares the "DT" suffix with the other delete triggers, so a table can carry only one
            // trigger built by these delete methods at a time.
            string triggerName = GetIdentifierName(tableName, "DT");

            // {2} is the key column used to find the header row. SELECT INTO expects exactly one
            // entity_folder row for :old.entity_folder_id. If none matches, Oracle raises
            // NO_DATA_FOUND and the delete statement fails.
            return string.Format(@"CREATE OR REPLACE" + System.Environment.NewLine +
                       @"TRIGGER {0} AFTER DELETE ON {1}" + System.Environment.NewLine +
                       @"FOR EACH ROW " + System.Environment.NewLine +
                       @"BEGIN"+ System.Environment.NewLine +
                       @"     DELETE FROM entity_header_data WHERE entity_header_data.id = :old.{2};" + System.Environment.NewLine +
                       @"    select entity_folder.rowid into statefolder_pkg.newFolders( statefolder_pkg.newFolders.count+1 ) from  " + System.Environment.NewLine +
                       @"       entity_folder where entity_folder.folder_id = :old.entity_folder_id; " + System.Environment.NewLine +
                       @"END;", triggerName, tableName, pkName);
        }
        /// <summary>
        /// Three triggers joined by backslash lines. AIUT_R merges the header row and queues the
        /// parent folder's rowid for every inserted or updated row. BIUDT empties newFolders before
        /// each insert, update or delete statement. AIUDT then calls RebuildACRForSecurityChildren
        /// once per queued folder.
        /// </summary>
        public string GetFolderAccessInsertTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName)
        {
            string triggerName = GetIdentifierName(tableName, "AIUT_R");
            // The row-level lookup has the same SELECT INTO rule as the delete trigger: exactly
            // one entity_folder row must match :new.entity_folder_id, or the insert or update
            // fails.
            string trigger =
                string.Format(
                    "CREATE OR REPLACE TRIGGER {0}" + System.Environment.NewLine +
                    @"AFTER INSERT OR UPDATE" + System.Environment.NewLine +
                    @"    ON {1}" + System.Environment.NewLine +
                    @"    FOR EACH ROW " + System.Environment.NewLine +
                    @"BEGIN ", triggerName, tableName)+System.Environment.NewLine +
                string.Format(UPDATE_INSERT_ENTITY_FOLDER_TRIGGER_BODY_TEMPLATE, tableName, pkName, entityTypeName, entityTypeShortName) + System.Environment.NewLine +
                @"select entity_folder.rowid into statefolder_pkg.newFolders( statefolder_pkg.newFolders.count+1 ) from" + System.Environment.NewLine +
                @"entity_folder where entity_folder.folder_id = :new.entity_folder_id; " + System.Environment.NewLine +
                UPDATE_INSERT_ENTITY_FOLDER_TRIGGER_END_TEMPLATE + System.Environment.NewLine +
                "\\\n";
            // BIUDT covers delete as well as insert and update, so it also clears the entries
            // queued by the row-level delete trigger from GetFolderAccessDeleteTrigger.
            triggerName = GetIdentifierName(tableName, "BIUDT");
            trigger+= string.Format(
                 "create or replace" + System.Environment.NewLine +
                 "trigger {0}" + System.Environment.NewLine +
                @"    before insert or update or delete on {1}" + System.Environment.NewLine +
                 "    begin" + System.Environment.NewLine +
                @"       statefolder_pkg.newFolders := statefolder_pkg.empty;" + System.Environment.NewLine +
                @"    end;    ", triggerName, tableName) + System.Environment.NewLine +
            "\\\n";
            // AIUDT runs once per statement after all row triggers. A folder referenced by several
            // changed rows is queued once per row, so RebuildACRForSecurityChildren is called once
            // per queued entry.
            triggerName = GetIdentifierName(tableName, "AIUDT");
            trigger += string.Format(@"create or replace trigger {0}" + System.Environment.NewLine +
            @"after insert or update or delete on {1}" + System.Environment.NewLine +
            @"declare " + System.Environment.NewLine +
            @"cur_id varchar2(254);" + System.Environment.NewLine +
            @"begin" + System.Environment.NewLine +
            @"         for i in 1 .. statefolder_pkg.newFolders.count loop" + System.Environment.NewLine +
            @"          select folder_id  into cur_id  " + System.Environment.NewLine +
            @"          from entity_folder where rowid = statefolder_pkg.newFolders(i); " + System.Environment.NewLine +
            @"          RebuildACRForSecurityChildren(cur_id);" + System.Environment.NewLine +
            @"         end loop;" + System.Environment.NewLine +
            @"end; ", triggerName, tableName) + System.Environment.NewLine;
            return trigger;
        }
        /// <summary>
        /// The trigger from GetFolderAccessInsertTrigger already fires on UPDATE as well as INSERT.
        /// </summary>
        public string GetFolderAccessUpdateTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName)
        {
            return "";
        }
        /// <summary>
        /// Both arguments are ignored. The trigger name, the table entity_account and the key
        /// account_id are fixed, so the trigger deletes the header row whose id equals the removed
        /// account's account_id.
        /// </summary>
        public string GetAccountDeleteTrigger(string tableName, string pkName)
        {


            return "CREATE OR REPLACE" + System.Environment.NewLine +
                "    TRIGGER entity_account_DT  AFTER DELETE ON entity_account " + System.Environment.NewLine + 
                "    FOR EACH ROW BEGIN" + System.Environment.NewLine + 
                " DELETE FROM entity_header_data " + 
                " WHERE entity_header_data.id = :old.account_id;" + System.Environment.NewLine + "END;";
        }
        /// <summary>
        /// Produces the same text as GetEntityDeleteTrigger: a row-level AFTER DELETE trigger that
        /// removes the header row whose id equals the deleted row's pkName column.
        /// </summary>
        public string GetFolderEntityDeleteTrigger(string tableName, string pkName)
        {
            string triggerName = GetIdentifierName(tableName, "DT");
            return string.Format(DELETE_ENTITY_TRIGGER_TEMPLATE, triggerName, tableName, pkName);
        }
        /// <summary>
        /// Wraps the folder merge body in the shared begin and end templates, giving one trigger
        /// that fires on both UPDATE and INSERT. The name suffix is therefore "IUT" and not
        /// insert-specific.
        /// </summary>
        public string GetFolderEntityInsertTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName, bool notIndexed = false)
        {
            string triggerName = GetIdentifierName(tableName, "IUT");
            string trigger =
                string.Format(UPDATE_INSERT_ENTITY_FOLDER_TRIGGER_BEGIN_TEMPLATE, triggerName, tableName);
            // When notIndexed is true, the body also deletes the header row once
            // do_not_index_content is switched on and skips the merge while it stays on. The table
            // must then have a do_not_index_content column for the trigger to compile.
            if (!notIndexed)
            {
                trigger += string.Format(UPDATE_INSERT_ENTITY_FOLDER_TRIGGER_BODY_TEMPLATE, tableName, pkName, entityTypeName, entityTypeShortName);
            } else
            {
                trigger += string.Format(UPDATE_INSERT_ENTITY_FOLDER_TRIGGER_BODY_TEMPLATE_NOT_INDEX_CONTEXT, tableName, pkName, entityTypeName, entityTypeShortName);
            }

            // The "END;" here closes the BEGIN from the begin template. The not-indexed body has
            // already closed its own IF.
            trigger += UPDATE_INSERT_ENTITY_FOLDER_TRIGGER_END_TEMPLATE;
            return trigger;
        }
        /// <summary>
        /// The trigger from GetFolderEntityInsertTrigger fires on UPDATE as well as INSERT.
        /// </summary>
        public string GetFolderEntityUpdateTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName, bool notIndexed = false)
        {
            return "";
        }
        /// <summary>
        /// Uses the same template and "DT" suffix as GetFolderEntityDeleteTrigger. For the same
        /// arguments the two methods return identical scripts.
        /// </summary>
        public string GetEntityDeleteTrigger(string tableName, string pkName)
        {
            string triggerName = GetIdentifierName(tableName, "DT");
            return string.Format(DELETE_ENTITY_TRIGGER_TEMPLATE, triggerName, tableName, pkName);
        }
        /// <summary>
        /// Unlike the folder variant, this fills a complete trigger template. The five arguments
        /// map to {0} trigger name, {1} table, {2} key column, {3} entity type name and {4} short
        /// name.
        /// </summary>
        public string GetEntityInsertTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName, bool notIndexed = false)
        {
            string triggerName = GetIdentifierName(tableName, "IUT");
            string trigger;
            // The not-indexed template adds the delete-on-flag step and the IF guard around the
            // merge. The indexed template merges every row unconditionally.
            if (!notIndexed)
            {
                trigger = string.Format(UPDATE_INSERT_ENTITY_TRIGGER_TEMPLATE, triggerName, tableName, pkName, entityTypeName, entityTypeShortName);
               
            } else
            {
                trigger = string.Format(UPDATE_INSERT_ENTITY_TRIGGER_TEMPLATE_NOT_INDEX_CONTEXT, triggerName, tableName, pkName, entityTypeName, entityTypeShortName);
            }
            return trigger;
        }

        /// <summary>
        /// The trigger from GetEntityInsertTrigger fires on UPDATE as well as INSERT.
        /// </summary>
        public string GetEntityUpdateTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName, bool notIndexed = false)
        {
            return "";

        }
        
        
        /// <summary>
        /// Throws NotImplementedException for any input instead of returning a script.
        /// </summary>
        public string GetElementRegistrationDeleteTrigger(string tableName, string pkName)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Every database-level script method from here through GetShrinkDatabaseLogFileScript
        /// returns string.Empty for this driver, whatever arguments it receives.
        /// </summary>
        public string GetCheckDataBaseScript(string databaseName)
        {
            return string.Empty;
        }

        public string GetCreateDataBaseScript(string databaseName)
        {
            return string.Empty;
        }

        public string GetDatabaseSizeScript(string databaseName)
        {
            return string.Empty;
        }

        public string GetBackupDatabaseToFileScript(string dbName, string filePath)
        {
            return string.Empty;
        }


        public string GetRenameDatabaseScript(string oldDatabaseName, string newDatabaseName)
        {
            return string.Empty;
        }

        public string GetDropDatabaseScript(string databaseName)
        {
            return string.Empty;
        }

        public string GetGetDatabaseFilePathScript()
        {
            return string.Empty;
        }

        public string GetCopyDatabaseScript(string backupPath, string newDatabaseName, string oldDatabaseName, string restorePath)
        {
            return string.Empty;
        }

        public string GetRestoreDatabaseWithNewNameScript(string backupPath, string newDatabaseName, string oldDatabaseName, string restorePath)
        {
            return string.Empty;
        }

        public string GetSetDatabaseRecoveryModelScript(string databaseName, DatabaseRecoveryModelEnum model)
        {
            return string.Empty;
        }

        public string GetShrinkDatabaseLogFileScript(string databaseName, int sizeMbs)
        {
            return string.Empty;
        }

        /// <summary>
        /// "cascade constraint" drops the foreign keys in other tables that reference this one
        /// together with the table. With a schema the table is qualified, for example "drop table
        /// s.t cascade constraint".
        /// </summary>
        public string GetDropTableScript(string tableName, string schemaName)
        {
            if (!string.IsNullOrEmpty(schemaName))
                return string.Format("drop table {0}.{1} cascade constraint", schemaName, tableName);

            return string.Format("drop table {0} cascade constraint", tableName);
        }


        /// <summary>
        /// Lists tables from all_tables with owner, catalog and name aliased to TABLE_SCHEMA,
        /// TABLE_CATALOG and TABLE_NAME. The owner list leaves out the named Oracle-supplied
        /// schemas.
        /// </summary>
        public string GetTables()
        {
            return
                @"select TABLE_NAME, owner as TABLE_SCHEMA, ora_database_name as TABLE_CATALOG from all_tables
where owner not in ( 'SYS','SYSTEM', 'CTXSYS','XDB', 'MDSYS','HR', 'DBSNMP', 'OUTLN','APPQOSSYS', 'FLOWS_FILES')
";
        }

        /// <summary>
        /// Without a schema, USER_TABLES limits the lookup to the connected user's tables. With
        /// one, ALL_TABLES is filtered by owner. Both sides are lower-cased, so "MyTable" matches
        /// the stored "MYTABLE". A null tableName throws NullReferenceException at ToLower.
        /// </summary>
        public string GetTable(string tableName, string schemaName)
        {
            if (string.IsNullOrEmpty(schemaName))
                return
                    string.Format(
                        "SELECT * FROM USER_TABLES " +
                         " WHERE lower(TABLE_NAME) = '{0}'", tableName.ToLower());

            return
                string.Format(
                    "SELECT * FROM ALL_TABLES " +
                    " WHERE " +
                    "  lower(OWNER) = '{0}' AND lower(TABLE_NAME) = '{1}'", schemaName.ToLower(), tableName.ToLower());
        }

        /// <summary>
        /// Returns a query whose single value is the number of matching tables, so 0 means absent.
        /// Matching is case-insensitive in the same way as GetTable.
        /// </summary>
        public string DoesTableExist(string name, string schemaName)
        {
            if (string.IsNullOrEmpty(schemaName))
                return
                    string.Format("SELECT COUNT (*) FROM USER_TABLES " +
                             " WHERE lower(TABLE_NAME) = '{0}'", name.ToLower());

            return
                string.Format("SELECT COUNT(*) FROM ALL_TABLES " +
                              " WHERE lower(TABLE_NAME) = '{0}' AND lower(OWNER) = '{1}' ", name.ToLower(), schemaName.ToLower());
        }

        /// <summary>
        /// Works like DoesTableExist against USER_VIEWS or ALL_VIEWS. The query returns a count,
        /// where 0 means no view of that name for the given owner.
        /// </summary>
        public string DoesViewExist(string name, string schemaName)
        {
            if (string.IsNullOrEmpty(schemaName))
                return
                    string.Format("SELECT COUNT(*) FROM USER_VIEWS" +
                                  " WHERE lower(VIEW_NAME) = '{0}'", name.ToLower());

            return
                string.Format("SELECT COUNT(*) FROM ALL_VIEWS" +
                              " WHERE lower(VIEW_NAME) = '{0}' AND lower(OWNER) = '{1}'", name.ToLower(), schemaName.ToLower());
        }

        /// <summary>
        /// The 'BIN$%' filter drops objects in Oracle's recycle bin, whose dropped tables are
        /// renamed with that prefix. The owner list matches GetTables.
        /// </summary>
        public string GetColumns()
        {
            return @"select utc.*, owner as TABLE_SCHEMA, ora_database_name as TABLE_CATALOG from ALL_TAB_COLUMNS utc where table_name not like 'BIN$%' and
owner not in ( 'SYS','SYSTEM', 'CTXSYS','XDB', 'MDSYS','HR', 'DBSNMP', 'OUTLN','APPQOSSYS', 'FLOWS_FILES')
";
        }

        /// <summary>
        /// Both branches keep the recycle-bin filter. The schema branch adds an owner test, so a
        /// column name shared by tables in several schemas returns only one schema's row.
        /// </summary>
        public string GetColumn(string columnName, string tableName, string schemaName)
        {
            if (string.IsNullOrEmpty(schemaName))
                return
                    string.Format("select * from USER_TAB_COLUMNS where table_name not like 'BIN$%' and " +
                                  "lower(table_name) = '{0}' and lower(column_name) = '{1}'", tableName.ToLower(),
                        columnName.ToLower());
            

            return
                string.Format(
                    "SELECT * FROM ALL_TAB_COLUMNS " +
                    " WHERE " +
                    "  lower(OWNER) = '{0}' AND lower(TABLE_NAME) = '{1}' AND lower(COLUMN_NAME) = '{2}' " +
                    "AND TABLE_NAME not like 'BIN$%' ", schemaName.ToLower(), tableName.ToLower(), columnName.ToLower());
        }

        /// <summary>
        /// The two branches return the same column set. They differ only in whether the owner
        /// filter is applied and whether USER_ or ALL_ views are used.
        /// </summary>
        public string GetColumns(string tableName, string schemaName)
        {
            if (string.IsNullOrEmpty(schemaName))
                return
                    string.Format("select * from USER_TAB_COLUMNS where table_name not like 'BIN$%' " + System.Environment.NewLine +
                                  "and lower(table_name) = '{0}'", tableName.ToLower());

            return
                string.Format(
                    "SELECT * FROM ALL_TAB_COLUMNS " +
                    " WHERE " + System.Environment.NewLine +
                    "  lower(OWNER) = '{0}' AND lower(TABLE_NAME) = '{1}' AND TABLE_NAME not like 'BIN$%' ", 
                    schemaName.ToLower(), tableName.ToLower());
        }

        /// <summary>
        /// The owner exclusion here has one more entry than the table and view lists. The
        /// OBJECT_TYPE filter leaves out functions and packages.
        /// </summary>
        public string GetProcedures()
        {
            return
                @"select OBJECT_NAME AS ROUTINE_NAME, OWNER as ROUTINE_SCHEMA, ora_database_name AS ROUTINE_CATALOG 
from ALL_PROCEDURES where OBJECT_TYPE = 'PROCEDURE'
 and owner not in ( 'SYS','SYSTEM', 'CTXSYS','XDB', 'MDSYS','HR', 'DBSNMP', 'OUTLN','APPQOSSYS', 'FLOWS_FILES', 'APEX_040000')
";
        }

        /// <summary>
        /// Reads argument rows by object name, case-insensitively. Without a schema the lookup is
        /// limited to the current user through user_arguments.
        /// </summary>
        public string GetParameters(string procedureName, string schemaName)
        {
            if (string.IsNullOrEmpty(schemaName))
                return
                    string.Format("select * from user_arguments where lower(object_name) = '{0}'", procedureName.ToLower());

            return
                string.Format("select * from all_arguments where lower(owner) = '{0}' and lower(object_name) = '{1}'",
                    schemaName.ToLower(), procedureName.ToLower());
        }

        /// <summary>
        /// Without arguments, only the current user's primary keys are listed. The query returns
        /// one row per key column, so a two-column key produces two rows for the same table.
        /// </summary>
        public string GetPrimaryKeys()
        {
            return
                @"select cons.TABLE_NAME , cons.OWNER as TABLE_SCHEMA, cols.column_name, ora_database_name as TABLE_CATALOG 
from USER_CONSTRAINTS cons, user_cons_columns cols
where cons.constraint_name = cols.constraint_name and cons.constraint_type = 'P'
and cons.TABLE_NAME not like 'BIN$%'  
";
        }

        /// <summary>
        /// With a schema, the constraints come from all_constraints and the column list from
        /// all_cons_columns, joined by owner.
        /// </summary>
        public string GetPrimaryKeys(string tableName, string schemaName)
        {
            // The USER_ views belong to a single owner, so unlike the schema branch this join
            // needs no owner condition.
            if (string.IsNullOrEmpty(schemaName))
                return string.Format(@"SELECT  cols.column_name
FROM USER_CONSTRAINTS cons, user_cons_columns cols
WHERE lower(cols.table_name) = '{0}'
AND cons.constraint_name = cols.constraint_name and cons.constraint_type = 'P'
", tableName.ToLower());



            return
                string.Format(@"SELECT  cols.column_name
FROM all_constraints cons, all_cons_columns cols
WHERE lower(cols.table_name) = '{0}' 
AND cons.constraint_name = cols.constraint_name AND cons.owner = cols.owner
AND cons.constraint_type = 'P' and lower(cons.owner) = '{1}'
", tableName.ToLower(), schemaName.ToLower());
        }

        /// <summary>
        /// Like the other two identity methods below, this logs a warning through log and then
        /// throws NotImplementedException, so callers never receive a script.
        /// </summary>
        public string GetIdentityColumn(string tableName, string schemaName)
        {
            log.Warn("Oracle does support the identity column");
            throw new NotImplementedException();
        }

        public string GetLastInsertedID(string tableName, string schemaName)
        {
            log.Warn("Oracle does support the identity column");
            throw new NotImplementedException();
        }

        public string GetLastScopedInsertedID()
        {
            log.Warn("Oracle does support the identity column");
            throw new NotImplementedException();
        }

        /// <summary>
        /// Both branches return trigger names aliased to TRIGGER_NAME. The tab characters embedded
        /// in the literals only act as whitespace inside the SQL.
        /// </summary>
        public string GetTriggers(string tableName, string schemaName)
        {
            if (string.IsNullOrEmpty(schemaName))
                return string.Format(" select\ttrigger_name as TRIGGER_NAME" +
                                     "  from\tuser_triggers" +
                                     " where lower(table_name) = '{0}'", tableName.ToLower());

            return
                string.Format(" select trigger_name as TRIGGER_NAME " +
                              "  from\tall_triggers" +
                              " where lower(table_name) = '{0}' and lower(owner) = '{1}'", tableName.ToLower(), schemaName.ToLower());
        }

        /// <summary>
        /// The new column name is taken from field.Name. The other members of field are not used.
        /// </summary>
        public string GetRenameField(string tableName, string oldName, TableStructure.TableFieldStructure field)
        {
            return string.Format("alter table {0} rename column {1} to {2}", tableName, oldName, field.Name);
        }

        /// <summary>
        /// With a schema only the old name is qualified, as Oracle's ALTER TABLE ... RENAME TO
        /// takes the new name alone.
        /// </summary>
        public string GetRenameTable(string schemaName, string oldName, string newName)
        {
            if (string.IsNullOrEmpty(schemaName))
                return string.Format(@"ALTER TABLE {0} RENAME TO {1}", oldName, newName);

            return string.Format(@"ALTER TABLE {0}.{1} RENAME TO {2}", schemaName, oldName, newName);
        }

        /// <summary>
        /// With a schema the trigger is qualified as schema.trigger. Otherwise the name is resolved
        /// in the current schema.
        /// </summary>
        public string GetDropTrigger(string schemaName, string triggerName)
        {
            if (!string.IsNullOrEmpty(schemaName))
                return string.Format("DROP TRIGGER {0}.{1}", schemaName, triggerName);

            return string.Format("DROP TRIGGER {0} ", triggerName);
        }


        /// <summary>
        /// Produces a single statement. For example, fields (id NUMBER, not null) and (name
        /// VARCHAR2(50), nullable, default "'x'") give "CREATE TABLE t (id NUMBER NOT NULL , name
        /// VARCHAR2(50) DEFAULT 'x' plus a newline NULL )". Empty Fields yields "CREATE TABLE t
        /// ()".
        /// </summary>
        public string GetCreateTable(TableStructure table)
        {
            string sql = string.Format("CREATE TABLE {0} (", table.TableName);
            foreach (TableStructure.TableFieldStructure field in table.Fields)
            {
                sql += string.Format("{0} {1} ", field.Name, field.FieldDBType);
                // A default is written only when DefaultValue is a non-empty string, and it is
                // inserted verbatim. A text default must therefore arrive already quoted, and a
                // non-string value such as a boxed 0 is skipped.
                if (field.DefaultValue != null && field.DefaultValue is string && (field.DefaultValue as string) != "")
                {
                    sql += ("DEFAULT " +field.DefaultValue?.ToString()) + System.Environment.NewLine;
                }
                // Nullability comes after the optional DEFAULT clause, which is the order Oracle
                // requires in a column definition.
                sql += field.Nullable
                    ? "NULL "
                    : "NOT NULL ";
                    // A comma is added after every field except the last, whose position is found
                    // with IndexOf on each pass.
                    if (table.Fields.IndexOf(field) != table.Fields.Count - 1)
                    sql += ", ";
            }

            sql += ")";
            return sql;
        }

        /// <summary>
        /// Primary and unique indexes become named table constraints, and other indexes become
        /// plain CREATE INDEX statements. GetDropIndexStatement makes the same distinction when
        /// dropping them.
        /// </summary>
        public string GetCreateIndex(TableStructure.TableIndex index, string tableName)
        {
            string sql;
            // IndexIsPrimary is checked first, so an index flagged both primary and unique becomes
            // a PRIMARY KEY constraint.
            if (index.IndexIsPrimary)
            {
                sql = string.Format(@"ALTER TABLE {0} add CONSTRAINT {1} PRIMARY KEY ( ", tableName, index.IndexName);
            }
            else
            {
                sql = index.IndexIsUnique
                    ? string.Format(@"ALTER TABLE {0} add CONSTRAINT {1} UNIQUE ( ", tableName, index.IndexName)
                    : string.Format(@"CREATE INDEX {0} ON {1} (", index.IndexName, tableName);
            }

            // Field names are joined with ", ". For example, ["a","b"] on a non-unique index ix
            // gives "CREATE INDEX ix ON t (a, b)".
            for (int i = 0; i < index.Fields.Length; i++)
            {
                sql += index.Fields[i];
                if (i != index.Fields.Length - 1)
                    sql+=", ";
            }

            sql += ")";
            return sql;
        }
        /// <summary>
        /// Adds one column. The default rule is the same as in GetCreateTable, and nullability is
        /// written after any DEFAULT clause.
        /// </summary>
        public string GetCreateColumn(TableStructure.TableFieldStructure field, string tableName)
        {
            string sql = string.Format(@"ALTER TABLE {0} ADD {1} {2} ", tableName, field.Name, field.FieldDBType);
            // The default text is appended verbatim, so a string default must include its own
            // quotes.
            if (field.DefaultValue != null && field.DefaultValue is string && (field.DefaultValue as string) != "")
            {
                sql += "DEFAULT " + field.DefaultValue?.ToString();
            }

            sql += field.Nullable
                ? " NULL "
                : " NOT NULL ";
            
            return sql;
        }
        /// <summary>
        /// Adds several columns in one ALTER TABLE ... ADD ( ... ) statement, with the column
        /// definitions joined by ",".
        /// </summary>
        public string GetCreateColumns(TableStructure.TableFieldStructure[] fields, string tableName)
        {
            // The format order {0} {1} {3} {2} puts the DEFAULT clause before nullability. For
            // example, name x, type NUMBER, default "0" and not nullable give "x NUMBER DEFAULT 0
            // NOT NULL ".
            string sql = string.Join(",", fields.Select(f=> string.Format("{0} {1} {3} {2}", 
                f.Name, f.FieldDBType, (f.Nullable
                ? "NULL "
                : "NOT NULL "),
                (f.DefaultValue != null && f.DefaultValue is string && (f.DefaultValue as string) != "") ? "DEFAULT " + f.DefaultValue?.ToString() : "")));
            
            
            return string.Format(@"ALTER TABLE {0} ADD ( {1} ) ", tableName, sql);
        }

        /// <summary>
        /// The statement mirrors GetCreateIndex: plain indexes are dropped with DROP INDEX, and
        /// primary or unique ones with ALTER TABLE ... DROP CONSTRAINT on tableName.
        /// </summary>
        public string GetDropIndexStatement(TableStructure.TableIndex index, string tableName)
        {
            string sql = string.Format("DROP INDEX {0}", index.IndexName);
            if (index.IndexIsPrimary || index.IndexIsUnique)
            {
                sql = string.Format("ALTER TABLE {0} DROP CONSTRAINT {1}", tableName, index.IndexName);
            }
            return sql;
        }

        /// <summary>
        /// Views are returned with the same TABLE_NAME, TABLE_SCHEMA and TABLE_CATALOG aliases as
        /// GetTables, so callers can read both result sets with the same column names.
        /// </summary>
        public string GetViews()
        {
            return
                "select view_name as TABLE_NAME, owner as TABLE_SCHEMA,  ora_database_name as TABLE_CATALOG from all_views" +
                System.Environment.NewLine +
                "where owner not in ( 'SYS','SYSTEM', 'CTXSYS','XDB', 'MDSYS','HR', 'DBSNMP', 'OUTLN','APPQOSSYS', 'FLOWS_FILES')";
        }

        /// <summary>
        /// UNION merges the view and table lists and removes duplicate rows. The result has the
        /// columns of GetTables.
        /// </summary>
        public string GetTablesAndViews()
        {
            return
                "select view_name as TABLE_NAME, owner as TABLE_SCHEMA, ora_database_name as TABLE_CATALOG from all_views" +
                System.Environment.NewLine +
                "where  owner not in ( 'SYS','SYSTEM', 'CTXSYS','XDB', 'MDSYS','HR', 'DBSNMP', 'OUTLN','APPQOSSYS', 'FLOWS_FILES')" +
                System.Environment.NewLine + "union" + System.Environment.NewLine +
                "select TABLE_NAME, owner as TABLE_SCHEMA, ora_database_name as TABLE_CATALOG from all_tables" +
                System.Environment.NewLine +
                "where owner not in ( 'SYS','SYSTEM', 'CTXSYS','XDB', 'MDSYS','HR', 'DBSNMP', 'OUTLN','APPQOSSYS', 'FLOWS_FILES')" +
                System.Environment.NewLine;
        }


        /// <summary>
        /// Keeps trigger and constraint names within 30 characters, the long-standing Oracle
        /// identifier limit. Example: a 28-character name with "AIUT_R" gives 35 characters, an
        /// excess of 5. The name is cut to 28-5-1 = 22 characters, and the result "&lt;22
        /// chars&gt;_AIUT_R" is 29 characters long.
        /// </summary>
        public string GetIdentifierName(string name, string sufix)
        {

            string output = name + "_" + sufix;
            // Names at or under the limit are returned unchanged, for example "entity_folder_DT".
            if (output.Length <= 30)
            {
                return output;
            }
            // The cut removes one character more than the excess. A shortened name is therefore
            // always 29 characters. If name is shorter than excess+1 characters, Remove throws
            // ArgumentOutOfRangeException.
            int len = output.Length - 30;
            // Only the name is shortened, never the suffix. Two long names that share the kept
            // prefix and take the same suffix map to the same identifier.
            output = name.Remove(name.Length - len - 1) + "_" + sufix;

            return output;
        }

        /// <summary>
        /// Returns the current session schema in a single column named SCHEMA_NAME.
        /// </summary>
        public string GetCurrentShema()
        {
            return "select sys_context('userenv','current_schema') SCHEMA_NAME from dual";
        }

        /// <summary>
        /// Returns string.Empty, as GetNextIDSequenceNumberScript below does too.
        /// </summary>
        public string GetSequenceCreationScript(string sequenceName, int initialValue)
        {
            return string.Empty;
        }
        public string GetNextIDSequenceNumberScript(string sequenceName)
        {
            return string.Empty;
        }

        /// <summary>
        /// The only instance field. It is used only by the identity methods to log a warning before
        /// they throw.
        /// </summary>
        private Log log = new Log("Database");
        /// <summary>
        /// Placeholders: {0} trigger name, {1} table, {2} key column. "DELETE entity_header_data"
        /// without FROM is accepted by Oracle.
        /// </summary>
        private static string DELETE_ENTITY_TRIGGER_TEMPLATE = "CREATE OR REPLACE TRIGGER {0} AFTER DELETE" +
                                                              System.Environment.NewLine +
                                                              @"ON {1}" + System.Environment.NewLine +
                                                              @"FOR EACH ROW " +
                                                              System.Environment.NewLine + "BEGIN" + System.Environment.NewLine +
                                                              @"DELETE entity_header_data WHERE entity_header_data.id = :old.{2};" + System.Environment.NewLine +
                                                              "END;";
        /// <summary>
        /// Placeholders: {0} trigger name, {1} table, {2} key column, {3} type name, {4} short
        /// name. {3} and {4} are spliced in unquoted, so the caller must pass SQL literals such as
        /// "'Doc'". {1} is quoted by the template itself. The merge keys on id = :new.{2}: it
        /// updates the header row when the id exists and inserts one otherwise.
        /// </summary>
        private static string UPDATE_INSERT_ENTITY_TRIGGER_TEMPLATE = @"CREATE OR REPLACE TRIGGER {0}" + System.Environment.NewLine + 
            "AFTER UPDATE OR INSERT" + System.Environment.NewLine + 
            @"    ON {1}" + System.Environment.NewLine +
            @"    FOR EACH ROW " + System.Environment.NewLine +
            @"BEGIN " + System.Environment.NewLine +
            "merge into entity_header_data " + System.Environment.NewLine + 
            "using " + System.Environment.NewLine + 
            @"(select :new.{2} as {2}, :new.do_not_index_content as do_not_index_content from dual) nr " + System.Environment.NewLine + 
            "on (entity_header_data.id = nr.{2}) " + System.Environment.NewLine + 
            @"when matched then " + System.Environment.NewLine +
            @"    update set " + System.Environment.NewLine +
            @"        entity_name= :new.entity_name, " + System.Environment.NewLine + 
            @"        entity_description = :new.entity_description, " + System.Environment.NewLine +
            @"        created_by = :new.created_by," + System.Environment.NewLine + 
            @"        archived = :new.archived, " + System.Environment.NewLine +
            @"        archived_date = :new.archived_date, " + System.Environment.NewLine +
            @"        archived_by = :new.archived_by, " + System.Environment.NewLine +
            @"        modified_by = :new.modified_by," + System.Environment.NewLine +
            @"        created_on_date = :new.created_on_date, " + System.Environment.NewLine + 
            @"        modified_date = :new.modified_date, " + System.Environment.NewLine +
            @"        entity_type_name = {3}," + System.Environment.NewLine +
            @"        entity_type_short_name = {4}, " + System.Environment.NewLine +
            @"        state = :new.state, " + System.Environment.NewLine +
            @"        table_name = '{1}', " + System.Environment.NewLine +
            @"        extension_type_name = :new.extension_id_type, " + System.Environment.NewLine +
            @"        deleted=:new.deleted ,deleted_by=:new.deleted_by,deleted_on=:new.deleted_on," + System.Environment.NewLine +
            @"        all_tags_data = :new.all_tags_data" + System.Environment.NewLine + 
            "when not matched then " + System.Environment.NewLine + 
            "    INSERT (id,entity_name, entity_description, created_by, archived,archived_date, archived_by, " + System.Environment.NewLine +
            "        modified_by, created_on_date, modified_date, entity_type_name, entity_type_short_name, state, table_name, extension_type_name, all_tags_data,deleted,deleted_by,deleted_on) " + System.Environment.NewLine + 
            @"    VALUES( :new.{2}, :new.entity_name,:new.entity_description,:new.created_by,:new.archived, :new.archived_date, :new.archived_by," + System.Environment.NewLine +
            "        :new.modified_by, :new.created_on_date, :new.modified_date, {3}, {4}, :new.state, '{1}', :new.extension_id_type, :new.all_tags_data,:new.deleted,:new.deleted_by,:new.deleted_on); " + System.Environment.NewLine + 
            "END;";
        /// <summary>
        /// Example: updating a row's do_not_index_content from 0 to 1 runs the DELETE and removes
        /// its header row, and the IF then skips the merge. Updating it back to 0 deletes nothing
        /// and the merge inserts the row again. A 1 to 1 update changes nothing.
        /// </summary>
        private static string UPDATE_INSERT_ENTITY_TRIGGER_TEMPLATE_NOT_INDEX_CONTEXT = @"CREATE OR REPLACE TRIGGER {0}" + System.Environment.NewLine +
            "AFTER UPDATE OR INSERT" + System.Environment.NewLine +
            @"    ON {1}" + System.Environment.NewLine +
            @"    FOR EACH ROW " + System.Environment.NewLine +
            @"BEGIN " + System.Environment.NewLine +
            "DELETE FROM entity_header_data" + System.Environment.NewLine +
            "  WHERE entity_header_data.id = :new.{2} and " + System.Environment.NewLine +
            "  (:new.do_not_index_content = 1  and (:old.do_not_index_content IS NULL or :old.do_not_index_content =0));" + System.Environment.NewLine +
            "IF :new.do_not_index_content is null or :new.do_not_index_content = 0 THEN" + System.Environment.NewLine +
            "merge into entity_header_data " + System.Environment.NewLine +
            "using " + System.Environment.NewLine +
            @"(select :new.{2} as {2}, :new.do_not_index_content as do_not_index_content from dual) nr " + System.Environment.NewLine +
            "on (entity_header_data.id = nr.{2}) " + System.Environment.NewLine +
            @"when matched then " + System.Environment.NewLine +
            @"    update set " + System.Environment.NewLine +
            @"        entity_name= :new.entity_name, " + System.Environment.NewLine +
            @"        entity_description = :new.entity_description, " + System.Environment.NewLine +
            @"        created_by = :new.created_by," + System.Environment.NewLine +
            @"        archived = :new.archived, " + System.Environment.NewLine +
            @"        archived_date = :new.archived_date, " + System.Environment.NewLine +
            @"        archived_by = :new.archived_by, " + System.Environment.NewLine +
            @"        modified_by = :new.modified_by," + System.Environment.NewLine +
            @"        created_on_date = :new.created_on_date, " + System.Environment.NewLine +
            @"        modified_date = :new.modified_date, " + System.Environment.NewLine +
            @"        entity_type_name = {3}," + System.Environment.NewLine +
            @"        entity_type_short_name = {4}, " + System.Environment.NewLine +
            @"        state = :new.state, " + System.Environment.NewLine +
            @"        table_name = '{1}', " + System.Environment.NewLine +
            @"        extension_type_name = :new.extension_id_type, " + System.Environment.NewLine +
            @"        deleted=:new.deleted ,deleted_by=:new.deleted_by,deleted_on=:new.deleted_on," + System.Environment.NewLine +
            @"        all_tags_data = :new.all_tags_data" + System.Environment.NewLine +
            "when not matched then " + System.Environment.NewLine +
            "    INSERT (id,entity_name, entity_description, created_by, archived,archived_date, archived_by, " + System.Environment.NewLine +
            "        modified_by, created_on_date, modified_date, entity_type_name, entity_type_short_name, state, table_name, extension_type_name, all_tags_data,deleted,deleted_by,deleted_on) " + System.Environment.NewLine +
            @"    VALUES( :new.{2}, :new.entity_name,:new.entity_description,:new.created_by,:new.archived, :new.archived_date, :new.archived_by," + System.Environment.NewLine +
            "        :new.modified_by, :new.created_on_date, :new.modified_date, {3}, {4}, :new.state, '{1}', :new.extension_id_type, :new.all_tags_data,:new.deleted,:new.deleted_by,:new.deleted_on); " + System.Environment.NewLine +
            "END IF;" + System.Environment.NewLine +
            "END;";

        /// <summary>
        /// Opens a row-level trigger that fires on both UPDATE and INSERT, with {0} as the trigger
        /// name and {1} as the table. A body template and
        /// UPDATE_INSERT_ENTITY_FOLDER_TRIGGER_END_TEMPLATE must follow.
        /// </summary>
        private static string UPDATE_INSERT_ENTITY_FOLDER_TRIGGER_BEGIN_TEMPLATE = "CREATE OR REPLACE TRIGGER {0}" + System.Environment.NewLine +
                                                                                   @"AFTER UPDATE OR INSERT" + System.Environment.NewLine +
                                                                                   @"    ON {1}" + System.Environment.NewLine +
                                                                                   @"    FOR EACH ROW " +
                                                                                   System.Environment.NewLine +
                                                                                   @"BEGIN " + System.Environment.NewLine;



        /// <summary>
        /// Closes the BEGIN opened by the begin template or by the hand-written folder headers.
        /// </summary>
        private static string UPDATE_INSERT_ENTITY_FOLDER_TRIGGER_END_TEMPLATE = "END;";

        /// <summary>
        /// The body has no header or END, so it can be spliced into several triggers. Its
        /// placeholders start at {0} for the table name, then {1} key column, {2} type name and {3}
        /// short name, and the two type names must be SQL literals. Compared with the entity
        /// template, it also copies entity_folder_id, administrator_view_only and hidden.
        /// </summary>
        private static string UPDATE_INSERT_ENTITY_FOLDER_TRIGGER_BODY_TEMPLATE = @"merge into entity_header_data " + System.Environment.NewLine +
                    "using " + System.Environment.NewLine +
                    @"(select :new.{1} as {1} from dual) nr " + System.Environment.NewLine +
                    "on (entity_header_data.id = nr.{1}) " + System.Environment.NewLine +
                    @"when matched then " + System.Environment.NewLine +
                    @"    update set " + System.Environment.NewLine +
                    @"        entity_name= :new.entity_name, " + System.Environment.NewLine +
                    @"        entity_description = :new.entity_description, " + System.Environment.NewLine +
                    @"        entity_folder_id =:new.entity_folder_id," + System.Environment.NewLine +
                    @"        created_by = :new.created_by," + System.Environment.NewLine +
                    @"        archived = :new.archived, " + System.Environment.NewLine +
                    @"        archived_date = :new.archived_date, " + System.Environment.NewLine +
                    @"        archived_by = :new.archived_by, " + System.Environment.NewLine + 
                    @"        administrator_view_only = :new.administrator_view_only," + System.Environment.NewLine +
                    @"        modified_by = :new.modified_by," + System.Environment.NewLine +
                    @"        created_on_date = :new.created_on_date, " + System.Environment.NewLine +
                    @"        modified_date = :new.modified_date, " + System.Environment.NewLine +
                    @"        entity_type_name = {2}," + System.Environment.NewLine +
                    @"        entity_type_short_name = {3}, " + System.Environment.NewLine +
                    @"        hidden = :new.hidden, " + System.Environment.NewLine +
                    @"        deleted=:new.deleted,deleted_by= :new.deleted_by,deleted_on=:new.deleted_on," + System.Environment.NewLine +
                    @"        state = :new.state, " + System.Environment.NewLine +
                    @"        table_name = '{0}', " + System.Environment.NewLine +
                    @"        extension_type_name = :new.extension_id_type, " + System.Environment.NewLine +
                    @"        all_tags_data = :new.all_tags_data" + System.Environment.NewLine +
                    "when not matched then " + System.Environment.NewLine +
                    "    INSERT (id,entity_name, entity_description, entity_folder_id, created_by, archived, archived_date, archived_by, administrator_view_only, " + System.Environment.NewLine +
                    "        modified_by, created_on_date, modified_date, entity_type_name, entity_type_short_name, hidden, state, table_name, extension_type_name, all_tags_data,deleted,deleted_by,deleted_on) " + System.Environment.NewLine +
                    @"    VALUES( :new.{1}, :new.entity_name,:new.entity_description,:new.entity_folder_id,:new.created_by,:new.archived,:new.archived_date, :new.archived_by,:new.administrator_view_only, " + System.Environment.NewLine +
                    "        :new.modified_by, :new.created_on_date, :new.modified_date, {2}, {3}, :new.hidden, :new.state, '{0}', :new.extension_id_type, :new.all_tags_data, :new.deleted, :new.deleted_by, :new.deleted_on ); " + System.Environment.NewLine;

        /// <summary>
        /// The body keys on {1} like the merge, and the DELETE uses {1} as well, the key column. The
        /// text ends with "END IF;" and a newline, and the caller appends the closing "END;". The
        /// header row is removed only when do_not_index_content turns to 1 from null or 0. Later,
        /// the merge runs only while the flag is null or 0.
        /// </summary>
        private static string UPDATE_INSERT_ENTITY_FOLDER_TRIGGER_BODY_TEMPLATE_NOT_INDEX_CONTEXT = "DELETE FROM entity_header_data"
                + System.Environment.NewLine +
                "  WHERE entity_header_data.id = :new.{1} and " + System.Environment.NewLine +
                "  (:new.do_not_index_content = 1  and (:old.do_not_index_content IS NULL or :old.do_not_index_content =0));" + System.Environment.NewLine +
                "IF :new.do_not_index_content is null or :new.do_not_index_content = 0 THEN" + System.Environment.NewLine +
                @"merge into entity_header_data " + System.Environment.NewLine +
                "using " + System.Environment.NewLine +
                @"(select :new.{1} as {1} from dual) nr " + System.Environment.NewLine +
                "on (entity_header_data.id = nr.{1}) " + System.Environment.NewLine +
                @"when matched then " + System.Environment.NewLine +
                @"    update set " + System.Environment.NewLine +
                @"        entity_name= :new.entity_name, " + System.Environment.NewLine +
                @"        entity_description = :new.entity_description, " + System.Environment.NewLine +
                @"        entity_folder_id =:new.entity_folder_id," + System.Environment.NewLine +
                @"        created_by = :new.created_by," + System.Environment.NewLine +
                    @"        archived = :new.archived, " + System.Environment.NewLine +
                    @"        archived_date = :new.archived_date, " + System.Environment.NewLine +
                    @"        archived_by = :new.archived_by, " + System.Environment.NewLine + 
                    @"        administrator_view_only = :new.administrator_view_only," + System.Environment.NewLine +
                    @"        modified_by = :new.modified_by," + System.Environment.NewLine +
                    @"        created_on_date = :new.created_on_date, " + System.Environment.NewLine +
                    @"        modified_date = :new.modified_date, " + System.Environment.NewLine +
                    @"        entity_type_name = {2}," + System.Environment.NewLine +
                    @"        entity_type_short_name = {3}, " + System.Environment.NewLine +
                    @"        hidden = :new.hidden, " + System.Environment.NewLine +
                    @"        deleted=:new.deleted,deleted_by= :new.deleted_by,deleted_on=:new.deleted_on," + System.Environment.NewLine +
                    @"        state = :new.state, " + System.Environment.NewLine +
                    @"        table_name = '{0}', " + System.Environment.NewLine +
                    @"        extension_type_name = :new.extension_id_type, " + System.Environment.NewLine +
                    @"        all_tags_data = :new.all_tags_data" + System.Environment.NewLine +
                    "when not matched then " + System.Environment.NewLine +
                    "    INSERT (id,entity_name, entity_description, entity_folder_id, created_by, archived, archived_date, archived_by, administrator_view_only, " + System.Environment.NewLine +
                    "        modified_by, created_on_date, modified_date, entity_type_name, entity_type_short_name, hidden, state, table_name, extension_type_name, all_tags_data,deleted,deleted_by,deleted_on) " + System.Environment.NewLine +
                    @"    VALUES( :new.{1}, :new.entity_name,:new.entity_description,:new.entity_folder_id,:new.created_by,:new.archived,:new.archived_date, :new.archived_by,:new.administrator_view_only, " + System.Environment.NewLine +
                    "        :new.modified_by, :new.created_on_date, :new.modified_date, {2}, {3}, :new.hidden, :new.state, '{0}', :new.extension_id_type, :new.all_tags_data, :new.deleted, :new.deleted_by, :new.deleted_on ); " + System.Environment.NewLine +
                "END IF;" + System.Environment.NewLine;
    }

   
}
