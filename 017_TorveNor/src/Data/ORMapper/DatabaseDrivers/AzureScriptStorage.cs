/*
 * Supplies SQL scripts for an Azure SQL database. Most of them are trigger templates that keep a
 * shared entity_header_data table in step with each entity table. The others check for, create and
 * size a database and build an index. Each trigger template drops any same-named trigger in the
 * caller's default schema, then creates it again after a GO separator. The templates leave
 * numbered placeholders for the table name, its key column and two entity-type values. Insert and
 * update triggers copy header columns from the inserted rows, updating header rows that already
 * exist and adding those that do not. The folder variants also carry folder, visibility and
 * admin-only columns, and the _NOT_INDEX variants skip rows whose do_not_index_content is set.
 */
using System;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    /// <summary>
    /// Overrides the trigger templates and script builders of MSSQLScriptStorage with the text
    /// below. Anything not overridden here is taken unchanged from the base class.
    /// </summary>
    internal class AzureScriptStorage : MSSQLScriptStorage
    {
        /// <summary>
        /// Template for a trigger that fires after rows are deleted from table {0}. It removes the
        /// entity_header_data rows whose id equals the deleted rows' {1} value, so deleting an
        /// entity row also removes its header row. There is no empty check: a delete that touches
        /// no rows joins against an empty deleted table and removes nothing.
        /// </summary>
        protected override string DELETE_ENTITY_TRIGGER_TEMPLATE
        {
            get
            {
                // CREATE TRIGGER must be the first statement in its batch, so a GO line separates
                // the conditional DROP from the CREATE. GO is a client batch separator, not T-SQL,
                // so whatever runs this script has to split it at that line. The sysobjects lookup
                // is limited to type 'TR' in the schema returned by SCHEMA_NAME(), so rerunning
                // the script replaces the trigger instead of failing on a duplicate name.
                return "if exists(select * from sysobjects where type = 'TR' and uid = SCHEMA_ID(SCHEMA_NAME()) and name = 'DELETE_{0}')" + Environment.NewLine +
                       "DROP TRIGGER DELETE_{0}" + Environment.NewLine +
                       "GO" + Environment.NewLine +
                       "CREATE TRIGGER DELETE_{0} ON {0}" + Environment.NewLine +
                       "FOR DELETE AS" + Environment.NewLine +
                       "DELETE entity_header_data FROM  entity_header_data, deleted " + Environment.NewLine +
                       "WHERE    entity_header_data.id = deleted.{1}" + Environment.NewLine;
            }
        }

        /// <summary>
        /// Template for the update trigger on a non-folder entity table. After an UPDATE statement
        /// it copies the header columns of each changed row into entity_header_data, adds header
        /// rows for changed rows that have none, then copies search_contents when the table has
        /// that column. {0} is the table name, which is also written as the quoted table_name
        /// value. {1} is the table's key column, matched to entity_header_data.id. {2} and {3} are
        /// written unquoted as entity_type_name and entity_type_short_name, so they must already be
        /// SQL expressions or quoted literals.
        /// </summary>
        protected override string UPDATE_ENTITY_TRIGGER_TEMPLATE
        {
            // The final block runs only when COL_LENGTH finds a search_contents column on {0}.
            // That column is reached through EXEC'd dynamic SQL because a direct reference would
            // make the trigger fail to compile on a table without it. The inserted pseudo-table is
            // not visible inside EXEC, so its rows are first copied into the temp table #inserted,
            // which the dynamic batch can see, and #inserted is dropped afterwards.
            get
            {
                // The first guard returns when the statement affected no rows, because inserted is
                // then empty. The UPDATE() test returns when none of the copied columns appeared
                // in the SET list, so edits to other columns leave headers alone. UPDATE() is true
                // for a listed column even if its value did not change. @@ROWCOUNT must be read
                // straight after the header UPDATE, since any statement in between resets it.
                // Example: an UPDATE touches 3 rows, 2 of which have header rows; @rowCount is 2,
                // the inserted count is 3, and the INSERT adds the one id that NOT EXISTS finds
                // missing.
                return "if exists(select * from sysobjects where type = 'TR' and uid = SCHEMA_ID(SCHEMA_NAME()) and name = 'UPDATE_{0}')" + Environment.NewLine +
                       "DROP TRIGGER UPDATE_{0}" + Environment.NewLine +
                       "GO" + Environment.NewLine +
                       "CREATE TRIGGER UPDATE_{0} ON {0}" + Environment.NewLine +
                       "FOR UPDATE AS" + Environment.NewLine +
                       "  IF NOT(EXISTS (SELECT 1 FROM inserted) AND EXISTS (SELECT 1 FROM deleted)) BEGIN return; END" + Environment.NewLine +
                       "DECLARE @rowCount INT" + Environment.NewLine +
                       "DECLARE @updatedRowCount INT" + Environment.NewLine +
                       "IF NOT (UPDATE(entity_name) OR UPDATE(entity_description) OR UPDATE(created_by) OR UPDATE(archived) OR UPDATE(archived_date) OR UPDATE(archived_by) OR UPDATE(modified_by) OR UPDATE(created_on_date) OR UPDATE(modified_date) OR UPDATE(state) OR UPDATE(deleted) OR UPDATE(deleted_on) OR UPDATE(deleted_by) OR UPDATE(extension_id_type) OR UPDATE(all_tags_data)) BEGIN return; END" + Environment.NewLine +
                       "UPDATE   entity_header_data " + Environment.NewLine +
                       "SET   " + Environment.NewLine +
                       "entity_name= inserted.entity_name," + Environment.NewLine +
                       "entity_description = inserted.entity_description," + Environment.NewLine +
                       "created_by = inserted.created_by," + Environment.NewLine +
                       "archived = inserted.archived," + Environment.NewLine +
                       "archived_date = inserted.archived_date," + Environment.NewLine +
                       "archived_by = inserted.archived_by," + Environment.NewLine +
                       "modified_by = inserted.modified_by," + Environment.NewLine +
                       "created_on_date = inserted.created_on_date," + Environment.NewLine +
                       "modified_date = inserted.modified_date," + Environment.NewLine +
                       "entity_type_name = {2}," + Environment.NewLine +
                       "entity_type_short_name = {3}," + Environment.NewLine +
                       "state = inserted.state," + Environment.NewLine +
                       "deleted=inserted.deleted, deleted_on=inserted.deleted_on,deleted_by=inserted.deleted_by,table_name = '{0}'," + Environment.NewLine +
                       "extension_type_name = inserted.extension_id_type," + Environment.NewLine +
                       "all_tags_data = inserted.all_tags_data" + Environment.NewLine +
                       "FROM entity_header_data, inserted" + Environment.NewLine +
                       "WHERE   entity_header_data.id = inserted.{1} " + Environment.NewLine + Environment.NewLine +
                       "SET @rowCount = @@ROWCOUNT" + Environment.NewLine +
                       "SET @updatedRowCount = (select count(*) from inserted)" + Environment.NewLine + Environment.NewLine +
                       "IF not(@rowCount=@updatedRowCount) BEGIN" + Environment.NewLine + Environment.NewLine +
                       "INSERT INTO entity_header_data" + Environment.NewLine +
                       "(id,entity_name, entity_description, created_by, archived, archived_date, archived_by, " + Environment.NewLine +
                       "modified_by, created_on_date, modified_date, entity_type_name, entity_type_short_name, state, table_name, extension_type_name, all_tags_data,deleted,deleted_by,deleted_on)" + Environment.NewLine +
                       "SELECT  {1}, entity_name,entity_description,created_by,archived, archived_date, archived_by," + Environment.NewLine +
                       "modified_by, created_on_date, modified_date, {2}, {3}, state, '{0}', extension_id_type, all_tags_data,deleted,deleted_by,deleted_on" + Environment.NewLine +
                       "FROM " + Environment.NewLine +
                       "inserted" + Environment.NewLine +
                       "WHERE NOT EXISTS (" + Environment.NewLine +
                       "SELECT entity_header_data.id FROM entity_header_data " + Environment.NewLine +
                       "WHERE entity_header_data.id = inserted.{1})" + Environment.NewLine +
                       "END" + Environment.NewLine +
                       "IF COL_LENGTH('{0}', 'search_contents') IS NOT NULL BEGIN " + Environment.NewLine +
                       "SELECT * INTO #inserted FROM inserted;" + Environment.NewLine +
                       "EXEC('UPDATE entity_header_data SET search_contents=i.search_contents" + Environment.NewLine +
                       "    FROM entity_header_data, #inserted i" + Environment.NewLine +
                       "    WHERE entity_header_data.id = i.{1}')" + Environment.NewLine +
                       "DROP TABLE #inserted;" + Environment.NewLine +
                       "END" + Environment.NewLine;
            }
        }

        /// <summary>
        /// Template for the insert trigger on a non-folder entity table, with the same placeholders
        /// as the update template. The guard lets the trigger continue only for a statement that
        /// put rows into inserted and none into deleted. The TRY block adds a header row for each
        /// inserted row in one statement. If that statement raises an error, control moves to
        /// CATCH, which updates the header rows that exist and then inserts only the ids still
        /// missing. Example: rows with keys 7 and 8 are inserted, and id 7 already has a header row
        /// that a duplicate id would clash with. The CATCH update matches 1 row, 1 differs from 2,
        /// and the fallback INSERT adds id 8. The search_contents copy then runs as in the update
        /// template.
        /// </summary>
        protected override string INSERT_ENTITY_TEMPLATE { get { return "if exists(select * from sysobjects where type = 'TR' and uid = SCHEMA_ID(SCHEMA_NAME()) and name = 'INSERT_{0}')" + Environment.NewLine +
                                                                         "DROP TRIGGER INSERT_{0}" + Environment.NewLine +
                                                                         "GO" + Environment.NewLine +
                                                                         "CREATE TRIGGER INSERT_{0} ON {0}" + Environment.NewLine +
                                                                         "AFTER INSERT AS" + Environment.NewLine +
                                                                         "IF NOT(EXISTS (SELECT 1 FROM inserted) AND NOT EXISTS (SELECT 1 FROM deleted))  BEGIN  Return;  END" + Environment.NewLine +
                                                                         "/* rollback for only wrong instruction*/" + Environment.NewLine +
                                                                         "SET XACT_ABORT OFF;" + Environment.NewLine +
                                                                         "/* try to insert rows*/" + Environment.NewLine +
                                                                         "BEGIN TRY" + Environment.NewLine +
                                                                         "INSERT INTO entity_header_data" + Environment.NewLine +
                                                                         "(id,entity_name, entity_description, created_by, archived, archived_date, archived_by," + Environment.NewLine +
                                                                         "modified_by, created_on_date, modified_date, entity_type_name, entity_type_short_name, state, table_name, extension_type_name, all_tags_data,deleted,deleted_by,deleted_on)" + Environment.NewLine +
                                                                         "SELECT  {1}, entity_name,entity_description,created_by,archived, archived_date, archived_by," + Environment.NewLine +
                                                                         "modified_by, created_on_date, modified_date, {2}, {3}, state, '{0}', extension_id_type, all_tags_data,deleted,deleted_by,deleted_on" + Environment.NewLine +
                                                                         "FROM " + Environment.NewLine +
                                                                         "inserted" + Environment.NewLine +
                                                                         "END TRY" + Environment.NewLine +
                                                                         "BEGIN CATCH" + Environment.NewLine +
                                                                         "/*update existing rows */" + Environment.NewLine +
                                                                         "UPDATE   entity_header_data " + Environment.NewLine +
                                                                         "SET   " + Environment.NewLine +
                                                                         "entity_name= inserted.entity_name," + Environment.NewLine +
                                                                         "entity_description = inserted.entity_description," + Environment.NewLine +
                                                                         "created_by = inserted.created_by," + Environment.NewLine +
                                                                         "archived = inserted.archived," + Environment.NewLine +
                                                                         "archived_date = inserted.archived_date," + Environment.NewLine +
                                                                         "archived_by = inserted.archived_by," + Environment.NewLine +
                                                                         "modified_by = inserted.modified_by," + Environment.NewLine +
                                                                         "created_on_date = inserted.created_on_date," + Environment.NewLine +
                                                                         "modified_date = inserted.modified_date," + Environment.NewLine +
                                                                         "entity_type_name = {2}," + Environment.NewLine +
                                                                         "entity_type_short_name = {3}," + Environment.NewLine +
                                                                         "state = inserted.state," + Environment.NewLine +
                                                                         "deleted=inserted.deleted, deleted_on=inserted.deleted_on,deleted_by=inserted.deleted_by,table_name = '{0}'," + Environment.NewLine +
                                                                         "extension_type_name = inserted.extension_id_type," + Environment.NewLine +
                                                                         "all_tags_data = inserted.all_tags_data" + Environment.NewLine +
                                                                         "FROM entity_header_data, inserted" + Environment.NewLine +
                                                                         "WHERE   entity_header_data.id = inserted.{1}" + Environment.NewLine +
                                                                         "DECLARE @rowCount INT" + Environment.NewLine +
                                                                         "DECLARE @updatedRowCount INT" + Environment.NewLine +
                                                                         "SET @rowCount = @@ROWCOUNT" + Environment.NewLine +
                                                                         "SET @updatedRowCount = (select count(*) from inserted)" + Environment.NewLine +
                                                                         "/*if we have not updated rows, insert them*/" + Environment.NewLine +
                                                                         "IF (@rowCount <>@updatedRowCount)" + Environment.NewLine +
                                                                         "INSERT INTO entity_header_data" + Environment.NewLine +
                                                                         "(id,entity_name, entity_description, created_by, archived, archived_date, archived_by," + Environment.NewLine +
                                                                         "modified_by, created_on_date, modified_date, entity_type_name, entity_type_short_name, state, table_name, extension_type_name, all_tags_data,deleted,deleted_by,deleted_on)" + Environment.NewLine +
                                                                         "SELECT  {1}, entity_name,entity_description,created_by,archived, archived_date, archived_by," + Environment.NewLine +
                                                                         "modified_by, created_on_date, modified_date, {2}, {3}, state, '{0}', extension_id_type, all_tags_data,deleted,deleted_by,deleted_on" + Environment.NewLine +
                                                                         "FROM " + Environment.NewLine +
                                                                         "inserted" + Environment.NewLine +
                                                                         "WHERE NOT EXISTS (" + Environment.NewLine +
                                                                         "SELECT entity_header_data.id FROM entity_header_data " + Environment.NewLine +
                                                                         "WHERE entity_header_data.id = inserted.{1})" + Environment.NewLine +
                                                                         "END CATCH" + Environment.NewLine +
                                                                         "IF COL_LENGTH('{0}', 'search_contents') IS NOT NULL BEGIN " + Environment.NewLine +
                                                                         "SELECT * INTO #inserted FROM inserted;" + Environment.NewLine +
                                                                         "EXEC('UPDATE entity_header_data SET search_contents=i.search_contents" + Environment.NewLine +
                                                                         "    FROM entity_header_data, #inserted i" + Environment.NewLine +
                                                                         "    WHERE entity_header_data.id = i.{1}')" + Environment.NewLine +
                                                                         "DROP TABLE #inserted;" + Environment.NewLine +
                                                                         "END" + Environment.NewLine; } }

        /// <summary>
        /// Same flow as UPDATE_ENTITY_TRIGGER_TEMPLATE, but for folder entity tables. The UPDATE()
        /// check, the SET list and the fallback INSERT also carry entity_folder_id,
        /// administrator_view_only and hidden, so the source table must have those columns. Unlike
        /// the non-folder update template, it ends after the insert-missing step, with no
        /// search_contents copy.
        /// </summary>
        protected override string UPDATE_FOLDER_ENTITY_TRIGGER_TEMPLATE
        {
            get
            {
                // In each INSERT, the column list and the SELECT list are matched by position, so
                // a column added to one must be added at the same place in the other. id takes
                // {1}, entity_type_name and entity_type_short_name take {2} and {3}, table_name
                // takes the quoted '{0}', and extension_type_name takes the source column
                // extension_id_type.
                return "if exists(select * from sysobjects where type = 'TR' and uid = SCHEMA_ID(SCHEMA_NAME()) and name = 'UPDATE_{0}')" + Environment.NewLine +
                       "DROP TRIGGER UPDATE_{0}" + Environment.NewLine +
                       "GO" + Environment.NewLine +
                       "CREATE TRIGGER UPDATE_{0} ON {0}" + Environment.NewLine +
                       "FOR UPDATE AS" + Environment.NewLine +
                       "  IF NOT(EXISTS (SELECT 1 FROM inserted) AND EXISTS (SELECT 1 FROM deleted)) BEGIN return; END" + Environment.NewLine +
                       "DECLARE @rowCount INT" + Environment.NewLine +
                       "DECLARE @updatedRowCount INT" + Environment.NewLine +
                       "IF NOT (UPDATE(entity_name) OR UPDATE(entity_description) OR UPDATE(entity_folder_id) OR UPDATE(created_by) OR UPDATE(archived) OR UPDATE(archived_date) OR UPDATE(archived_by) OR UPDATE(administrator_view_only) OR UPDATE(modified_by) OR UPDATE(created_on_date) OR UPDATE(modified_date) OR UPDATE(hidden) OR UPDATE(state) OR UPDATE(deleted) OR UPDATE(deleted_on) OR UPDATE(deleted_by) OR UPDATE(extension_id_type) OR UPDATE(all_tags_data)) BEGIN return; END" + Environment.NewLine +
                       "UPDATE   entity_header_data " + Environment.NewLine +
                       "SET   " + Environment.NewLine +
                       "entity_name= inserted.entity_name," + Environment.NewLine +
                       "entity_description = inserted.entity_description," + Environment.NewLine +
                       "entity_folder_id =inserted.entity_folder_id," + Environment.NewLine +
                       "created_by = inserted.created_by," + Environment.NewLine +
                       "archived = inserted.archived," + Environment.NewLine +
                       "archived_date = inserted.archived_date," + Environment.NewLine +
                       "archived_by = inserted.archived_by," + Environment.NewLine +
                       "administrator_view_only = inserted.administrator_view_only," + Environment.NewLine +
                       "modified_by = inserted.modified_by," + Environment.NewLine +
                       "created_on_date = inserted.created_on_date," + Environment.NewLine +
                       "modified_date = inserted.modified_date," + Environment.NewLine +
                       "entity_type_name = {2}," + Environment.NewLine +
                       "entity_type_short_name = {3}," + Environment.NewLine +
                       "hidden = inserted.hidden," + Environment.NewLine +
                       "state = inserted.state," + Environment.NewLine +
                       "deleted=inserted.deleted, deleted_on=inserted.deleted_on,deleted_by=inserted.deleted_by,table_name = '{0}'," + Environment.NewLine +
                       "extension_type_name = inserted.extension_id_type," + Environment.NewLine +
                       "all_tags_data = inserted.all_tags_data" + Environment.NewLine +
                       "FROM entity_header_data, inserted" + Environment.NewLine +
                       "WHERE   entity_header_data.id = inserted.{1} " + Environment.NewLine + Environment.NewLine +
                       "SET @rowCount = @@ROWCOUNT" + Environment.NewLine +
                       "SET @updatedRowCount = (select count(*) from inserted)" + Environment.NewLine + Environment.NewLine +
                       "IF not(@rowCount=@updatedRowCount) BEGIN" + Environment.NewLine + Environment.NewLine +
                       "INSERT INTO entity_header_data" + Environment.NewLine +
                       "   (id,entity_name, entity_description, entity_folder_id, created_by, archived,  archived_date, archived_by,administrator_view_only," + Environment.NewLine +
                       "   modified_by, created_on_date, modified_date, entity_type_name, entity_type_short_name, hidden, state, table_name, extension_type_name, all_tags_data,deleted,deleted_by,deleted_on)" + Environment.NewLine +
                       "SELECT  {1}, entity_name,entity_description,entity_folder_id,created_by,archived, archived_date, archived_by,administrator_view_only," + Environment.NewLine +
                       "   modified_by, created_on_date, modified_date, {2}, {3}, hidden, state, '{0}', extension_id_type, all_tags_data,deleted,deleted_by,deleted_on" + Environment.NewLine +
                       "FROM " + Environment.NewLine +
                       "inserted" + Environment.NewLine +
                       "WHERE NOT EXISTS (" + Environment.NewLine +
                       "SELECT entity_header_data.id FROM entity_header_data " + Environment.NewLine +
                       "WHERE entity_header_data.id = inserted.{1})" + Environment.NewLine +
                       "END" + Environment.NewLine;
            }
        }

        /// <summary>
        /// Folder counterpart of INSERT_ENTITY_TEMPLATE. It has the same TRY insert and the same
        /// CATCH update-then-insert-missing, with entity_folder_id, administrator_view_only and
        /// hidden added to every column list. No search_contents step follows.
        /// </summary>
        protected override string INSERT_FOLDER_ENTITY_TRIGGER_TEMPLATE
        {
            get
            {
                // When the CATCH path finds an existing header row for an inserted id, it
                // overwrites that row with the incoming values. This includes created_by,
                // created_on_date and the deleted fields, so nothing from the earlier header row
                // is kept.
                return "if exists(select * from sysobjects where type = 'TR' and uid = SCHEMA_ID(SCHEMA_NAME()) and name = 'INSERT_{0}')" + Environment.NewLine +
                       "DROP TRIGGER INSERT_{0}" + Environment.NewLine +
                       "GO" + Environment.NewLine +
                       "CREATE TRIGGER INSERT_{0} ON {0}" + Environment.NewLine +
                       "AFTER INSERT AS" + Environment.NewLine +
                       "IF NOT(EXISTS (SELECT 1 FROM inserted) AND NOT EXISTS (SELECT 1 FROM deleted))  BEGIN  Return;  END" + Environment.NewLine +
                       "/* rollback for only wrong instruction*/" + Environment.NewLine +
                       "SET XACT_ABORT OFF;" + Environment.NewLine +
                       "/* try to insert rows*/" + Environment.NewLine +
                       "BEGIN TRY" + Environment.NewLine +
                       "INSERT INTO entity_header_data" + Environment.NewLine +
                       "(id,entity_name, entity_description, entity_folder_id, created_by, archived,  archived_date, archived_by,administrator_view_only," + Environment.NewLine +
                       "modified_by, created_on_date, modified_date, entity_type_name, entity_type_short_name, hidden, state, table_name, extension_type_name, all_tags_data,deleted,deleted_by,deleted_on)" + Environment.NewLine +
                       "SELECT  {1}, entity_name,entity_description,entity_folder_id,created_by,archived, archived_date, archived_by,administrator_view_only," + Environment.NewLine +
                       "modified_by, created_on_date, modified_date, {2}, {3}, hidden, state, '{0}', extension_id_type, all_tags_data,deleted,deleted_by,deleted_on" + Environment.NewLine +
                       "FROM " + Environment.NewLine +
                       "inserted " + Environment.NewLine +
                       "END TRY" + Environment.NewLine +
                       "BEGIN CATCH" + Environment.NewLine +
                       "/*update existing rows */" + Environment.NewLine +
                       "UPDATE   entity_header_data " + Environment.NewLine +
                       "SET   " + Environment.NewLine +
                       "entity_name= inserted.entity_name," + Environment.NewLine +
                       "entity_description = inserted.entity_description," + Environment.NewLine +
                       "entity_folder_id =inserted.entity_folder_id," + Environment.NewLine +
                       "created_by = inserted.created_by," + Environment.NewLine +
                       "archived = inserted.archived," + Environment.NewLine +
                       "archived_date = inserted.archived_date," + Environment.NewLine +
                       "archived_by = inserted.archived_by," + Environment.NewLine +
                       "administrator_view_only = inserted.administrator_view_only," + Environment.NewLine +
                       "modified_by = inserted.modified_by," + Environment.NewLine +
                       "created_on_date = inserted.created_on_date," + Environment.NewLine +
                       "modified_date = inserted.modified_date," + Environment.NewLine +
                       "deleted=inserted.deleted,deleted_by= inserted.deleted_by,deleted_on=inserted.deleted_on," + Environment.NewLine +
                       "entity_type_name = {2}," + Environment.NewLine +
                       "entity_type_short_name = {3}," + Environment.NewLine +
                       "hidden = inserted.hidden," + Environment.NewLine +
                       "state = inserted.state," + Environment.NewLine +
                       "table_name = '{0}'," + Environment.NewLine +
                       "extension_type_name = inserted.extension_id_type," + Environment.NewLine +
                       "all_tags_data = inserted.all_tags_data" + Environment.NewLine +
                       "FROM entity_header_data, inserted" + Environment.NewLine +
                       "WHERE   entity_header_data.id = inserted.{1}" + Environment.NewLine +
                       "DECLARE @rowCount INT" + Environment.NewLine +
                       "DECLARE @updatedRowCount INT" + Environment.NewLine +
                       "SET @rowCount = @@ROWCOUNT" + Environment.NewLine +
                       "SET @updatedRowCount = (select count(*) from inserted)" + Environment.NewLine +
                       "/*if we have not updated rows, insert them*/" + Environment.NewLine +
                       "IF (@rowCount <>@updatedRowCount)" + Environment.NewLine +
                       "INSERT INTO entity_header_data" + Environment.NewLine +
                       "(id,entity_name, entity_description, entity_folder_id, created_by, archived,  archived_date, archived_by,administrator_view_only," + Environment.NewLine +
                       "modified_by, created_on_date, modified_date, entity_type_name, entity_type_short_name, hidden, state, table_name, extension_type_name, all_tags_data,deleted,deleted_by,deleted_on)" + Environment.NewLine +
                       "SELECT  {1}, entity_name,entity_description,entity_folder_id,created_by,archived, archived_date, archived_by,administrator_view_only," + Environment.NewLine +
                       "modified_by, created_on_date, modified_date, {2}, {3}, hidden, state, '{0}', extension_id_type, all_tags_data,deleted,deleted_by,deleted_on" + Environment.NewLine +
                       "FROM " + Environment.NewLine +
                       "inserted" + Environment.NewLine +
                       "WHERE NOT EXISTS (" + Environment.NewLine +
                       "SELECT entity_header_data.id FROM entity_header_data " + Environment.NewLine +
                       "WHERE entity_header_data.id = inserted.{1})" + Environment.NewLine +
                       "END CATCH" + Environment.NewLine;
            }
        }

        /// <summary>
        /// Variant of the entity update template for tables that have a do_not_index_content
        /// column. Rows whose flag is null or 0 are copied as usual; flagged rows are neither
        /// updated nor added in entity_header_data. The text held in REMOVE_NOT_INDEXED_ENTITY is
        /// joined in after the column-change check and before the header UPDATE, so it runs only
        /// when a copied column changed. No line break is added after it, so it must end with its
        /// own. There is no search_contents step.
        /// </summary>
        protected override string UPDATE_ENTITY_TRIGGER_TEMPLATE_NOT_INDEX
        {
            get
            {
                // @updatedRowCount counts every row in inserted, flagged rows included, while
                // @rowCount counts only unflagged rows that matched a header. Example: 3 updated
                // rows, one flagged and two with headers, give 2 against 3. The INSERT block then
                // runs, but its flag filter and NOT EXISTS leave it nothing to add.
                return "if exists(select * from sysobjects where type = 'TR' and uid = SCHEMA_ID(SCHEMA_NAME()) and name = 'UPDATE_{0}')" + Environment.NewLine +
                       "DROP TRIGGER UPDATE_{0}" + Environment.NewLine +
                       "GO" + Environment.NewLine +
                       "CREATE TRIGGER UPDATE_{0} ON {0}" + Environment.NewLine +
                       "FOR UPDATE" + Environment.NewLine +
                       "AS" + Environment.NewLine +
                       "  IF NOT(EXISTS (SELECT 1 FROM inserted) AND EXISTS (SELECT 1 FROM deleted)) BEGIN return; END" + Environment.NewLine +
                       "DECLARE @rowCount INT" + Environment.NewLine +
                       "DECLARE @updatedRowCount INT" + Environment.NewLine +
                       "IF NOT (UPDATE(entity_name) OR UPDATE(entity_description) OR UPDATE(created_by) OR UPDATE(archived) OR UPDATE(archived_date) OR UPDATE(archived_by) OR UPDATE(modified_by) OR UPDATE(created_on_date) OR UPDATE(modified_date) OR UPDATE(state) OR UPDATE(deleted) OR UPDATE(deleted_on) OR UPDATE(deleted_by) OR UPDATE(extension_id_type) OR UPDATE(all_tags_data)) BEGIN return; END" + Environment.NewLine +
                       REMOVE_NOT_INDEXED_ENTITY +

                       "UPDATE   entity_header_data " + Environment.NewLine +
                       "SET   " + Environment.NewLine +
                       "entity_name= inserted.entity_name," + Environment.NewLine +
                       "entity_description = inserted.entity_description," + Environment.NewLine +
                       "created_by = inserted.created_by," + Environment.NewLine +
                       "archived = inserted.archived," + Environment.NewLine +
                       "archived_date = inserted.archived_date," + Environment.NewLine +
                       "archived_by = inserted.archived_by," + Environment.NewLine +
                       "modified_by = inserted.modified_by," + Environment.NewLine +
                       "created_on_date = inserted.created_on_date," + Environment.NewLine +
                       "modified_date = inserted.modified_date," + Environment.NewLine +
                       "entity_type_name = {2}," + Environment.NewLine +
                       "entity_type_short_name = {3}," + Environment.NewLine +
                       "state = inserted.state," + Environment.NewLine +
                       "deleted=inserted.deleted, deleted_on=inserted.deleted_on,deleted_by=inserted.deleted_by,table_name = '{0}'," + Environment.NewLine +
                       "extension_type_name = inserted.extension_id_type," + Environment.NewLine +
                       "all_tags_data = inserted.all_tags_data" + Environment.NewLine +
                       "FROM entity_header_data, inserted" + Environment.NewLine +
                       "WHERE   entity_header_data.id = inserted.{1}  and (inserted.do_not_index_content is null or inserted.do_not_index_content = 0)" + Environment.NewLine + Environment.NewLine +
                       "SET @rowCount = @@ROWCOUNT" + Environment.NewLine +
                       "SET @updatedRowCount = (select count(*) from inserted)" + Environment.NewLine + Environment.NewLine +
                       "IF not(@rowCount=@updatedRowCount) BEGIN" + Environment.NewLine + Environment.NewLine +
                       "INSERT INTO entity_header_data" + Environment.NewLine +
                       "(id,entity_name, entity_description, created_by, archived, archived_date, archived_by," + Environment.NewLine +
                       "modified_by, created_on_date, modified_date, entity_type_name, entity_type_short_name, state, table_name, extension_type_name, all_tags_data,deleted,deleted_by,deleted_on)" + Environment.NewLine +
                       "SELECT  {1}, entity_name,entity_description,created_by,archived, archived_date, archived_by," + Environment.NewLine +
                       "modified_by, created_on_date, modified_date, {2}, {3}, state, '{0}', extension_id_type, all_tags_data,deleted,deleted_by,deleted_on" + Environment.NewLine +
                       "FROM " + Environment.NewLine +
                       "inserted" + Environment.NewLine +
                       "WHERE (inserted.do_not_index_content is null or inserted.do_not_index_content = 0) and NOT EXISTS (" + Environment.NewLine +
                       "SELECT entity_header_data.id FROM entity_header_data " + Environment.NewLine +
                       "WHERE entity_header_data.id = inserted.{1} )" + Environment.NewLine +
                       "END" + Environment.NewLine;
            }
        }

        /// <summary>
        /// Entity insert template limited to rows whose do_not_index_content is null or 0. The TRY
        /// insert, the CATCH update and the CATCH insert all apply that filter, so flagged rows
        /// gain no header row and change none through this trigger. There is no search_contents
        /// step. Unlike the other templates, the text ends at END CATCH with no trailing line
        /// break.
        /// </summary>
        protected override string INSERT_ENTITY_TEMPLATE_NOT_INDEX
        {
            get
            {
                // Because the TRY insert is filtered, inserting 2 rows where one is flagged adds
                // only one header row. On the CATCH path, the count comparison again treats the
                // flagged row as missing and runs the filtered INSERT, which skips it.
                return "if exists(select * from sysobjects where type = 'TR' and uid = SCHEMA_ID(SCHEMA_NAME()) and name = 'INSERT_{0}')" + Environment.NewLine +
                           "DROP TRIGGER INSERT_{0}" + Environment.NewLine +
                           "GO" + Environment.NewLine +
                           "CREATE TRIGGER INSERT_{0} ON {0}" + Environment.NewLine +
                           "AFTER INSERT" + Environment.NewLine +
                           " AS" + Environment.NewLine +
                           "IF NOT(EXISTS (SELECT 1 FROM inserted) AND NOT EXISTS (SELECT 1 FROM deleted))  BEGIN  Return;  END" + Environment.NewLine +
                           "/* rollback for only wrong instruction*/" + Environment.NewLine +
                           "SET XACT_ABORT OFF;" + Environment.NewLine +
                           "/* try to insert rows*/" + Environment.NewLine +
                           "BEGIN TRY" + Environment.NewLine +
                           "INSERT INTO entity_header_data" + Environment.NewLine +
                           "(id,entity_name, entity_description, created_by, archived, archived_date, archived_by," + Environment.NewLine +
                           "modified_by, created_on_date, modified_date, entity_type_name, entity_type_short_name, state, table_name, extension_type_name, all_tags_data,deleted,deleted_by,deleted_on)" + Environment.NewLine +
                           "SELECT  {1}, entity_name,entity_description,created_by,archived, archived_date, archived_by," + Environment.NewLine +
                           "modified_by, created_on_date, modified_date, {2}, {3}, state, '{0}', extension_id_type, all_tags_data,deleted,deleted_by,deleted_on" + Environment.NewLine +
                           "FROM " + Environment.NewLine +
                           "inserted WHERE (inserted.do_not_index_content is null or inserted.do_not_index_content = 0)" + Environment.NewLine +
                           "END TRY" + Environment.NewLine +
                           "BEGIN CATCH" + Environment.NewLine +
                           "/*update existing rows */" + Environment.NewLine +
                           "UPDATE   entity_header_data " + Environment.NewLine +
                           "SET   " + Environment.NewLine +
                           "entity_name= inserted.entity_name," + Environment.NewLine +
                           "entity_description = inserted.entity_description," + Environment.NewLine +
                           "created_by = inserted.created_by," + Environment.NewLine +
                           "archived = inserted.archived," + Environment.NewLine +
                           "archived_date = inserted.archived_date," + Environment.NewLine +
                           "archived_by = inserted.archived_by," + Environment.NewLine +
                           "modified_by = inserted.modified_by," + Environment.NewLine +
                           "created_on_date = inserted.created_on_date," + Environment.NewLine +
                           "modified_date = inserted.modified_date," + Environment.NewLine +
                           "entity_type_name = {2}," + Environment.NewLine +
                           "entity_type_short_name = {3}," + Environment.NewLine +
                           "state = inserted.state," + Environment.NewLine +
                           "deleted=inserted.deleted, deleted_on=inserted.deleted_on,deleted_by=inserted.deleted_by,table_name = '{0}'," + Environment.NewLine +
                           "extension_type_name = inserted.extension_id_type," + Environment.NewLine +
                           "all_tags_data = inserted.all_tags_data" + Environment.NewLine +
                           "FROM entity_header_data, inserted" + Environment.NewLine +
                           "WHERE   entity_header_data.id = inserted.{1} and (inserted.do_not_index_content is null or inserted.do_not_index_content = 0)" + Environment.NewLine +
                           "DECLARE @rowCount INT" + Environment.NewLine +
                           "DECLARE @updatedRowCount INT" + Environment.NewLine +
                           "SET @rowCount = @@ROWCOUNT" + Environment.NewLine +
                           "SET @updatedRowCount = (select count(*) from inserted)" + Environment.NewLine +
                           "/*if we have not updated rows, insert them*/" + Environment.NewLine +
                           "IF (@rowCount <>@updatedRowCount)" + Environment.NewLine +
                           "INSERT INTO entity_header_data" + Environment.NewLine +
                           "(id,entity_name, entity_description, created_by, archived, archived_date, archived_by," + Environment.NewLine +
                           "modified_by, created_on_date, modified_date, entity_type_name, entity_type_short_name, state, table_name, extension_type_name, all_tags_data,deleted,deleted_by,deleted_on)" + Environment.NewLine +
                           "SELECT  {1}, entity_name,entity_description,created_by,archived, archived_date, archived_by," + Environment.NewLine +
                           "modified_by, created_on_date, modified_date, {2}, {3}, state, '{0}', extension_id_type, all_tags_data,deleted,deleted_by,deleted_on" + Environment.NewLine +
                           "FROM " + Environment.NewLine +
                           "inserted" + Environment.NewLine +
                           "WHERE (inserted.do_not_index_content is null or inserted.do_not_index_content = 0) and NOT EXISTS (" + Environment.NewLine +
                           "SELECT entity_header_data.id FROM entity_header_data " + Environment.NewLine +
                           "WHERE entity_header_data.id = inserted.{1} )" + Environment.NewLine +
                           "END CATCH";
            }
        }

        /// <summary>
        /// Folder counterpart of INSERT_ENTITY_TEMPLATE_NOT_INDEX. entity_folder_id,
        /// administrator_view_only and hidden are carried through each insert and update, and every
        /// step skips rows whose do_not_index_content is set.
        /// </summary>
        protected override string INSERT_FOLDER_ENTITY_TRIGGER_TEMPLATE_NOT_INDEX
        {
            get
            {
                // As in the other insert templates, an INSERT that adds zero rows leaves inserted
                // empty, so the guard returns before the TRY block. An UPDATE that fires this
                // trigger also returns, because deleted is then not empty.
                return "if exists(select * from sysobjects where type = 'TR' and uid = SCHEMA_ID(SCHEMA_NAME()) and name = 'INSERT_{0}')" + Environment.NewLine +
                       "DROP TRIGGER INSERT_{0}" + Environment.NewLine +
                       "GO" + Environment.NewLine +
                       "CREATE TRIGGER INSERT_{0} ON {0}" + Environment.NewLine +
                       "AFTER INSERT" + Environment.NewLine +
                       "AS" + Environment.NewLine +
                       "IF NOT(EXISTS (SELECT 1 FROM inserted) AND NOT EXISTS (SELECT 1 FROM deleted))  BEGIN  Return;  END" + Environment.NewLine +
                       "/* rollback for only wrong instruction*/" + Environment.NewLine +
                       "SET XACT_ABORT OFF;" + Environment.NewLine +
                       "/* try to insert rows*/" + Environment.NewLine +
                       "BEGIN TRY" + Environment.NewLine +
                       "INSERT INTO entity_header_data" + Environment.NewLine +
                       "(id,entity_name, entity_description, entity_folder_id, created_by, archived, archived_date, archived_by, administrator_view_only," + Environment.NewLine +
                       "modified_by, created_on_date, modified_date, entity_type_name, entity_type_short_name, hidden, state, table_name, extension_type_name, all_tags_data,deleted,deleted_by,deleted_on)" + Environment.NewLine +
                       "SELECT  {1}, entity_name,entity_description,entity_folder_id,created_by,archived, archived_date, archived_by,administrator_view_only," + Environment.NewLine +
                       "modified_by, created_on_date, modified_date, {2}, {3}, hidden, state, '{0}', extension_id_type, all_tags_data,deleted,deleted_by,deleted_on" + Environment.NewLine +
                       "FROM " + Environment.NewLine +
                       "inserted WHERE (inserted.do_not_index_content is null or inserted.do_not_index_content = 0)" + Environment.NewLine +
                       "END TRY" + Environment.NewLine +
                       "BEGIN CATCH" + Environment.NewLine +
                       "/*update existing rows */" + Environment.NewLine +
                       "UPDATE   entity_header_data " + Environment.NewLine +
                       "SET   " + Environment.NewLine +
                       "entity_name= inserted.entity_name," + Environment.NewLine +
                       "entity_description = inserted.entity_description," + Environment.NewLine +
                       "entity_folder_id =inserted.entity_folder_id," + Environment.NewLine +
                       "created_by = inserted.created_by," + Environment.NewLine +
                       "archived = inserted.archived," + Environment.NewLine +
                       "archived_date = inserted.archived_date," + Environment.NewLine +
                       "archived_by = inserted.archived_by," + Environment.NewLine +
                       "administrator_view_only = inserted.administrator_view_only," + Environment.NewLine +
                       "modified_by = inserted.modified_by," + Environment.NewLine +
                       "created_on_date = inserted.created_on_date," + Environment.NewLine +
                       "modified_date = inserted.modified_date," + Environment.NewLine +
                       "deleted=inserted.deleted,deleted_by= inserted.deleted_by,deleted_on=inserted.deleted_on," + Environment.NewLine +
                       "entity_type_name = {2}," + Environment.NewLine +
                       "entity_type_short_name = {3}," + Environment.NewLine +
                       "hidden = inserted.hidden," + Environment.NewLine +
                       "state = inserted.state," + Environment.NewLine +
                       "table_name = '{0}'," + Environment.NewLine +
                       "extension_type_name = inserted.extension_id_type," + Environment.NewLine +
                       "all_tags_data = inserted.all_tags_data" + Environment.NewLine +
                       "FROM entity_header_data, inserted" + Environment.NewLine +
                       "WHERE   entity_header_data.id = inserted.{1} and (inserted.do_not_index_content is null or inserted.do_not_index_content = 0)" + Environment.NewLine +
                       "DECLARE @rowCount INT" + Environment.NewLine +
                       "DECLARE @updatedRowCount INT" + Environment.NewLine +
                       "SET @rowCount = @@ROWCOUNT" + Environment.NewLine +
                       "SET @updatedRowCount = (select count(*) from inserted)" + Environment.NewLine +
                       "/*if we have not updated rows, insert them*/" + Environment.NewLine +
                       "IF (@rowCount <>@updatedRowCount)" + Environment.NewLine +
                       "INSERT INTO entity_header_data" + Environment.NewLine +
                       "(id,entity_name, entity_description, entity_folder_id, created_by, archived,  archived_date, archived_by,administrator_view_only," + Environment.NewLine +
                       "modified_by, created_on_date, modified_date, entity_type_name, entity_type_short_name, hidden, state, table_name, extension_type_name, all_tags_data,deleted,deleted_by,deleted_on)" + Environment.NewLine +
                       "SELECT  {1}, entity_name,entity_description,entity_folder_id,created_by,archived, archived_date, archived_by,administrator_view_only," + Environment.NewLine +
                       "modified_by, created_on_date, modified_date, {2}, {3}, hidden, state, '{0}', extension_id_type, all_tags_data,deleted,deleted_by,deleted_on" + Environment.NewLine +
                       "FROM " + Environment.NewLine +
                       "inserted" + Environment.NewLine +
                       "WHERE (inserted.do_not_index_content is null or inserted.do_not_index_content = 0) and NOT EXISTS (" + Environment.NewLine +
                       "SELECT entity_header_data.id FROM entity_header_data " + Environment.NewLine +
                       "WHERE entity_header_data.id = inserted.{1})" + Environment.NewLine +
                       "END CATCH" + Environment.NewLine;
            }
        }

        /// <summary>
        /// Folder update template with the do_not_index_content filter on both the header UPDATE
        /// and the insert-missing step. As in UPDATE_ENTITY_TRIGGER_TEMPLATE_NOT_INDEX,
        /// REMOVE_NOT_INDEXED_ENTITY's text is joined in right after the column-change check.
        /// </summary>
        protected override string UPDATE_FOLDER_ENTITY_TRIGGER_TEMPLATE_NOT_INDEX
        {
            get
            {
                // do_not_index_content is not in the UPDATE() list. An UPDATE that sets only that
                // flag therefore returns at the column check, before REMOVE_NOT_INDEXED_ENTITY's
                // text or the header update can run.
                return "if exists(select * from sysobjects where type = 'TR' and uid = SCHEMA_ID(SCHEMA_NAME()) and name = 'UPDATE_{0}')" + Environment.NewLine +
                       "DROP TRIGGER UPDATE_{0}" + Environment.NewLine +
                       "GO" + Environment.NewLine +
                       "CREATE TRIGGER UPDATE_{0} ON {0}" + Environment.NewLine +
                       "FOR UPDATE" + Environment.NewLine +
                       "AS" + Environment.NewLine +
                       "  IF NOT(EXISTS (SELECT 1 FROM inserted) AND EXISTS (SELECT 1 FROM deleted)) BEGIN return; END" + Environment.NewLine +
                       "DECLARE @rowCount INT" + Environment.NewLine +
                       "DECLARE @updatedRowCount INT" + Environment.NewLine +
                       "IF NOT (UPDATE(entity_name) OR UPDATE(entity_description) OR UPDATE(entity_folder_id) OR UPDATE(created_by) OR UPDATE(archived) OR UPDATE(archived_date) OR UPDATE(archived_by) OR UPDATE(administrator_view_only) OR UPDATE(modified_by) OR UPDATE(created_on_date) OR UPDATE(modified_date) OR UPDATE(hidden) OR UPDATE(state) OR UPDATE(deleted) OR UPDATE(deleted_on) OR UPDATE(deleted_by) OR UPDATE(extension_id_type) OR UPDATE(all_tags_data)) BEGIN return; END" + Environment.NewLine +
                       REMOVE_NOT_INDEXED_ENTITY +
                       "UPDATE   entity_header_data " + Environment.NewLine +
                       "SET   " + Environment.NewLine +
                       "entity_name= inserted.entity_name," + Environment.NewLine +
                       "entity_description = inserted.entity_description," + Environment.NewLine +
                       "entity_folder_id =inserted.entity_folder_id," + Environment.NewLine +
                       "created_by = inserted.created_by," + Environment.NewLine +
                       "archived = inserted.archived," + Environment.NewLine +
                       "archived_date = inserted.archived_date," + Environment.NewLine +
                       "archived_by = inserted.archived_by," + Environment.NewLine +
                       "administrator_view_only = inserted.administrator_view_only," + Environment.NewLine +
                       "modified_by = inserted.modified_by," + Environment.NewLine +
                       "created_on_date = inserted.created_on_date," + Environment.NewLine +
                       "modified_date = inserted.modified_date," + Environment.NewLine +
                       "entity_type_name = {2}," + Environment.NewLine +
                       "entity_type_short_name = {3}," + Environment.NewLine +
                       "hidden = inserted.hidden," + Environment.NewLine +
                       "state = inserted.state," + Environment.NewLine +
                       "deleted=inserted.deleted, deleted_on=inserted.deleted_on,deleted_by=inserted.deleted_by,table_name = '{0}'," + Environment.NewLine +
                       "extension_type_name = inserted.extension_id_type," + Environment.NewLine +
                       "all_tags_data = inserted.all_tags_data" + Environment.NewLine +
                       "FROM entity_header_data, inserted" + Environment.NewLine +
                       "WHERE   entity_header_data.id = inserted.{1} and (inserted.do_not_index_content is null or inserted.do_not_index_content = 0)" + Environment.NewLine + Environment.NewLine +
                       "SET @rowCount = @@ROWCOUNT" + Environment.NewLine +
                       "SET @updatedRowCount = (select count(*) from inserted)" + Environment.NewLine + Environment.NewLine +
                       "IF not(@rowCount=@updatedRowCount) BEGIN" + Environment.NewLine + Environment.NewLine +
                       "INSERT INTO entity_header_data" + Environment.NewLine +
                       "   (id,entity_name, entity_description, entity_folder_id, created_by, archived, archived_date, archived_by, administrator_view_only," + Environment.NewLine +
                       "   modified_by, created_on_date, modified_date, entity_type_name, entity_type_short_name, hidden, state, table_name, extension_type_name, all_tags_data,deleted,deleted_by,deleted_on)" + Environment.NewLine +
                       "SELECT  {1}, entity_name,entity_description,entity_folder_id,created_by,archived, archived_date, archived_by,administrator_view_only," + Environment.NewLine +
                       "   modified_by, created_on_date, modified_date, {2}, {3}, hidden, state, '{0}', extension_id_type, all_tags_data,deleted,deleted_by,deleted_on" + Environment.NewLine +
                       "FROM " + Environment.NewLine +
                       "inserted" + Environment.NewLine +
                       "WHERE  (inserted.do_not_index_content is null or inserted.do_not_index_content = 0) and NOT EXISTS (" + Environment.NewLine +
                       "SELECT entity_header_data.id FROM entity_header_data " + Environment.NewLine +
                       "WHERE entity_header_data.id = inserted.{1})" + Environment.NewLine +
                       "END" + Environment.NewLine;
            }
        }

        /// <summary>
        /// Builds a query that counts the databases on the server with the given name, so a result
        /// of 0 means none exists.
        /// </summary>
        public override string GetCheckDataBaseScript(string databaseName)
        {
            // Single quotes are doubled so the name can sit inside the quoted literal; a'b becomes
            // 'a''b'. A null name passes null to string.Format, which writes it as empty text,
            // giving name=''.
            return string.Format("select count(*) from master.dbo.sysdatabases where name='{0}'", databaseName?.Replace("'", "''"));
        }


        /// <summary>
        /// Builds a CREATE DATABASE statement for the given name.
        /// </summary>
        public override string GetCreateDataBaseScript(string databaseName)
        {
            // The name is wrapped in square brackets, and each ] inside it is doubled so the
            // bracket is not closed early; my]db becomes [my]]db]. A null name becomes [], as
            // string.Format writes null as empty text.
            return string.Format("create database [{0}] ", databaseName?.Replace("]", "]]"));
        }

        /// <summary>
        /// Builds the statement for one index on tableName. A primary index becomes a clustered
        /// primary key constraint, a unique index becomes a nonclustered unique constraint, and any
        /// other index becomes a standalone nonclustered index. All three end with the same WITH
        /// options.
        /// </summary>
        public override string GetCreateIndex(TableStructure.TableIndex index, string tableName)
        {

            // This constraint prefix is kept for primary and unique indexes; the plain-index
            // branch below replaces it entirely.
            string sql = string.Format("ALTER TABLE [{0}] ADD CONSTRAINT [{1}] ", tableName, index.IndexName);


            // Primary is tested before unique, so an index flagged as both becomes a clustered
            // primary key.
            if (index.IndexIsPrimary)
            {
                sql = sql + "PRIMARY KEY CLUSTERED (";
            }
            else if (index.IndexIsUnique)
            {
                // A unique non-primary index becomes a table constraint rather than a CREATE
                // UNIQUE INDEX statement, so it is named by IndexName as a constraint.
                sql = sql + "UNIQUE NONCLUSTERED (";
            }
            else
            {
                // Assigns rather than appends, dropping the ALTER TABLE prefix so the statement
                // starts with CREATE NONCLUSTERED INDEX.
                sql = string.Format("CREATE NONCLUSTERED INDEX [{0}] ON [{1}] (", index.IndexName, tableName);
            }

            // Index.Fields needs at least one name: with an empty array the loop adds nothing, and
            // the statement ends with an empty column list, which SQL Server does not accept.
            for (int i = 0; i < index.Fields.Length; i++)
            {
                // Each column name is wrapped in square brackets so names with spaces or reserved
                // words still parse.
                sql = sql + "[" + index.Fields[i] + "]";
                if (i != index.Fields.Length - 1) // no comma for last element
                {
                    sql += ", ";
                }
            }
            //without (ONLINE = OFF), Azure will complain about only being able to use one index at a time
            sql += ")WITH (SORT_IN_TEMPDB = OFF, IGNORE_DUP_KEY = OFF, ONLINE = OFF)";
            // Example: primary index PK_x on table t with Fields {"id","ver"} gives "ALTER TABLE
            // [t] ADD CONSTRAINT [PK_x] PRIMARY KEY CLUSTERED ([id], [ver])WITH (SORT_IN_TEMPDB =
            // OFF, IGNORE_DUP_KEY = OFF, ONLINE = OFF)".
            return sql;
        }


        /// <summary>
        /// Builds a query for the latest storage figure of the named database from
        /// sys.resource_stats, returned as SizeMB.
        /// </summary>
        public override string GetDatabaseSizeScript(string databaseName)
        {
            // TOP 1 with ORDER BY start_time DESC keeps only the newest sample. The query returns
            // no row when no sample matches the name. Single quotes in the name are doubled, as in
            // GetCheckDataBaseScript.
            return $"SELECT TOP 1 storage_in_megabytes AS SizeMB FROM sys.resource_stats WHERE database_name = '{databaseName?.Replace("'", "''")}' ORDER BY start_time DESC";
        }

    }
}
