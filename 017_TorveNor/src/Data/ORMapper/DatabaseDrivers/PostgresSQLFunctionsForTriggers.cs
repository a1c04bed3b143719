/*
 * Holds the PL/pgSQL source for trigger functions that keep the shared entity_header_data table in
 * step with the folder and folder-access tables, and returns the combined script for database
 * setup. The insert and update functions copy a row's common columns into entity_header_data, with
 * fixed type and table names. They then call stored procedures that rebuild folder-parent links or
 * access-control data. GetAllFunctionsForSettingUpDatabase joins the five scripts so they can run
 * as one batch. The scripts only drop and create functions and do not create the triggers that
 * call them.
 */
using System;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    /// <summary>
    /// The SQL strings are private, so the joined script returned by
    /// GetAllFunctionsForSettingUpDatabase is the only way they leave this class.
    /// </summary>
    public static class PostgresSQLFunctionsForTriggers
    {
        #region Delete Folder Access Functions
        /// <summary>
        /// Delete trigger for folder access rows: it passes the first trigger argument to
        /// delete_entity_trigger, then rebuilds access-control data for the children of the
        /// affected folder. Returning NULL has no effect in an AFTER trigger, but in a BEFORE row
        /// trigger it would skip the delete itself.
        /// </summary>
        private const string DEL_FOLDER_ACCESS_FUNCTION_TRIGGER = @"DROP FUNCTION IF EXISTS del_folder_access_entity();
                CREATE FUNCTION del_folder_access_entity() returns trigger AS $del_folder_access$ BEGIN 
                        PERFORM delete_entity_trigger(TG_ARGV[0]);
                        PERFORM ""RebuildACRForSecurityChildren""(deleted.entity_folder_id);
                    RETURN NULL;
                    END; $del_folder_access$ LANGUAGE plpgsql;";
        #endregion
        #region Update Folder Access TableTrigger
        /// <summary>
        /// Unlike the other scripts this one uses CREATE OR REPLACE, so rerunning setup replaces
        /// the body without a DROP. It overwrites the header row whose id equals TG_ARGV[0] and
        /// fixes the type and table names to the access-right values. It then rebuilds child
        /// access-control data under the row's new folder. If no header row has that id, the UPDATE
        /// changes nothing and no header row is added.
        /// </summary>
        private const string UPD_FOLDER_ACCESS_FUNCTION_TRIGGER = @"CREATE OR REPLACE FUNCTION update_folder_access_entity() 
                returns trigger 
                AS $upd_folder_access$ 
                BEGIN 
                    UPDATE entity_header_data
			        SET   
				        entity_name = NEW.entity_name,
				        entity_description = NEW.entity_description,
				        entity_folder_id = NEW.entity_folder_id,
				        created_by = NEW.created_by,
				        archived = NEW.archived,
				        archived_date = NEW.archived_date,
				        archived_by = NEW.archived_by,
				        administrator_view_only = NEW.administrator_view_only,
				        modified_by = NEW.modified_by,
				        created_on_date = NEW.created_on_date,
				        modified_date = NEW.modified_date,
				        entity_type_name = 'TorveNor.ServiceLayer.Services.Folder.AccountFolderAccessRight',
				        entity_type_short_name = 'AccountFolderAccessRight',
				        hidden = NEW.hidden,
				        state = NEW.state,
				        deleted = NEW.deleted, 
				        deleted_on = NEW.deleted_on,
				        deleted_by = NEW.deleted_by,
				        table_name = 'account_folder_access_right',
				        extension_type_name = NEW.extension_id_type,
				        all_tags_data = NEW.all_tags_data
			        WHERE 
				        entity_header_data.id = TG_ARGV[0];
                    PERFORM ""RebuildACRForSecurityChildren""(NEW.entity_folder_id);
                RETURN NULL;
                END; 
                $upd_folder_access$ LANGUAGE plpgsql;";
        #endregion

        #region Insert FolderTableTriggerfunction
        /// <summary>
        /// Upserts the new folder's header row: ON CONFLICT (id) turns a duplicate folder_id into
        /// an update of every copied column instead of an error. PostgreSQL accepts that clause
        /// only if entity_header_data.id has a unique index or constraint. entity_type_short_name
        /// comes from folder_type_name, while entity_type_name and table_name are constants. Only
        /// after the header is written does it call ReviseFolderParentForNewFolder for the new
        /// folder_id.
        /// </summary>
        private const string INS_FOLDER_FUNCTION_TRIGGER = @"
                DROP FUNCTION IF EXISTS insert_folder_trigger();
                    CREATE FUNCTION insert_folder_trigger() RETURNS trigger AS $ins_folder$
                    BEGIN
                        INSERT INTO entity_header_data (id,entity_name, entity_description, entity_folder_id, created_by, archived, archived_date, archived_by, administrator_view_only,
                            modified_by, created_on_date, modified_date, entity_type_name, entity_type_short_name, hidden, state, table_name, extension_type_name, all_tags_data,deleted,deleted_by,deleted_on)
                        VALUES (NEW.folder_id, NEW.entity_name, NEW.entity_description, NEW.entity_folder_id, NEW.created_by, NEW.archived, NEW.archived_date, NEW.archived_by, NEW.administrator_view_only,
                            NEW.modified_by, NEW.created_on_date, NEW.modified_date, 'TorveNor.ServiceLayer.Services.Folder.Folder', NEW.folder_type_name, NEW.hidden, NEW.state, 'entity_folder', NEW.extension_id_type, NEW.all_tags_data, NEW.deleted, NEW.deleted_by, NEW.deleted_on)
                        ON CONFLICT (id) DO UPDATE set 
                            entity_name = NEW.entity_name,
                            entity_description = NEW.entity_description,
                            entity_folder_id = NEW.entity_folder_id,
                            created_by = NEW.created_by,
                            archived = NEW.archived,
                            archived_date = NEW.archived_date,
                            archived_by = NEW.archived_by,
                            administrator_view_only = NEW.administrator_view_only,
                            modified_by = NEW.modified_by,
                            created_on_date = NEW.created_on_date,
                            modified_date = NEW.modified_date,
                            deleted=NEW.deleted,deleted_by= NEW.deleted_by,deleted_on=NEW.deleted_on,
                            entity_type_name = 'TorveNor.ServiceLayer.Services.Folder.Folder',
                            entity_type_short_name = NEW.folder_type_name,
                            hidden = NEW.hidden,
                            state = NEW.state,
                            table_name = 'entity_folder',
                            extension_type_name = NEW.extension_id_type,
                            all_tags_data = NEW.all_tags_data;
	                PERFORM ""ReviseFolderParentForNewFolder""(NEW.folder_id);
	                RETURN NULL;
                    END;
	                $ins_folder$ LANGUAGE plpgsql;";
        #endregion

        #region Delete Folder function trigger
        /// <summary>
        /// Removes everything keyed to the deleted folder: its header row, its recent_item and
        /// favorite entries, and the folder_parent_xref links where it is either the folder or the
        /// child. This way no cross-reference points at it from either side.
        /// </summary>
        private const string DEL_FOLDER_FUNCTION_TRIGGER = @"DROP FUNCTION IF EXISTS delete_folder_trigger();
                CREATE FUNCTION delete_folder_trigger() returns trigger AS $del_folder$ BEGIN 
                    DELETE FROM entity_header_data 
                        WHERE entity_header_data.id = deleted.folder_id;
                    DELETE FROM ""recent_item""
                        WHERE ""recent_item"".folder_id = deleted.folder_id;
                    DELETE FROM ""favorite"" 
                        WHERE ""favorite"".folder_id = deleted.folder_id;
                    DELETE FROM ""folder_parent_xref""
                        WHERE ""folder_parent_xref"".folder_id = deleted.folder_id
                        OR ""folder_parent_xref"".child_folder_id = deleted.folder_id;
                    RETURN NULL;
                    END; $del_folder$ LANGUAGE plpgsql;";
        #endregion

        #region Update Folder function trigger
        /// <summary>
        /// Mirrors the updated folder into its header row, then runs follow-up procedures only for
        /// the relevant changes. A changed parent (entity_folder_id) calls
        /// ReviseFolderParentByMoveFolder with the new parent. A changed inherit_permissions calls
        /// RebuildUseInSecurity and then RebuildACRForSecurityChildren. The &lt;&gt; tests yield
        /// NULL when either side is NULL, which IF treats as false, so changes to or from NULL run
        /// neither procedure.
        /// </summary>
        private const string UPD_FOLDER_FUNCTION_TRIGGER = @"DROP FUNCTION IF EXISTS update_folder_trigger();
                 CREATE FUNCTION update_folder_trigger() returns trigger AS $upd_folder$ BEGIN 
                      UPDATE entity_header_data
                           SET 
                                entity_name= NEW.entity_name,
                                entity_description = NEW.entity_description,
                                entity_folder_id =NEW.entity_folder_id,
                                created_by = NEW.created_by,
                                archived = NEW.archived,
                                archived_date = NEW.archived_date,
                                archived_by = NEW.archived_by,
                                administrator_view_only = NEW.administrator_view_only,
                                modified_by = NEW.modified_by,
                                created_on_date = NEW.created_on_date,
                                modified_date = NEW.modified_date,
                                entity_type_name = 'TorveNor.ServiceLayer.Services.Folder.Folder',
                                entity_type_short_name = NEW.folder_type_name,
                                hidden = NEW.hidden,
                                state = NEW.state,
                                deleted=NEW.deleted, deleted_on=NEW.deleted_on,deleted_by=NEW.deleted_by,
                                table_name = 'entity_folder',
                                extension_type_name = NEW.extension_id_type,
                                all_tags_data = NEW.all_tags_data
                           WHERE entity_header_data.id = NEW.folder_id;
                      IF NEW.entity_folder_id <> OLD.entity_folder_id THEN PERFORM ""ReviseFolderParentByMoveFolder""(NEW.folder_id, NEW.entity_folder_id);END IF;IF NEW.inherit_permissions <> OLD.inherit_permissions THEN PERFORM ""RebuildUseInSecurity""(NEW.folder_id);PERFORM ""RebuildACRForSecurityChildren""(NEW.folder_id);END IF; RETURN NULL; END; $upd_folder$ LANGUAGE plpgsql;";
        #endregion

        #region Stored Procedures Names

        /// <summary>
        /// These must match the quoted identifiers in the trigger bodies exactly, because quoted
        /// names in PostgreSQL are case-sensitive.
        /// </summary>
        public const string MOVECONST_SP_REBUILD_FOLDER_PARENT_FOR_MOVE_FOLDER = "ReviseFolderParentByMoveFolder";
        public const string MOVECONST_SP_REBUILD_USE_IN_SECURITY = "RebuildUseInSecurity";
        public const string MOVECONST_SP_REBUILD_ACR_FOR_SEC_CHILDREN = "RebuildACRForSecurityChildren";
        #endregion

        /// <summary>
        /// Each script ends with a newline, so the next DROP or CREATE starts on its own line.
        /// PL/pgSQL resolves the procedures a body calls only when it runs, so creating these
        /// functions does not require those procedures to exist yet.
        /// </summary>
        internal static string GetAllFunctionsForSettingUpDatabase()
        {
            return DEL_FOLDER_ACCESS_FUNCTION_TRIGGER + Environment.NewLine + 
                INS_FOLDER_FUNCTION_TRIGGER + Environment.NewLine + 
                UPD_FOLDER_FUNCTION_TRIGGER + Environment.NewLine + 
                UPD_FOLDER_ACCESS_FUNCTION_TRIGGER + Environment.NewLine + 
                DEL_FOLDER_FUNCTION_TRIGGER + Environment.NewLine;           
        }
    }
}
