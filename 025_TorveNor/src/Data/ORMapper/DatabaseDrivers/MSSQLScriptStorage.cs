/*
 * Builds SQL Server T-SQL text for the ORM's database driver. This covers trigger scripts that
 * keep the shared entity_header_data table in step with each entity table, plus queries and DDL
 * for databases, schemas, tables, columns, indexes, sequences, backup and restore. Each method
 * only returns a string; nothing here opens a connection or runs SQL. The trigger methods pick one
 * of the virtual template properties, by table kind and by a notIndexed flag, and fill it with
 * String.Format, so a subclass can replace a script by overriding its property. Names passed in
 * are placed into the text as given, bracketed, quoted or bare depending on the method.
 */
using System;
using System.Data;
using System.Linq;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    /// <summary>
    /// Implements IScriptStorage for SQL Server. It keeps no instance state, so one instance can
    /// build any number of scripts.
    /// </summary>
    class MSSQLScriptStorage : IScriptStorage
    {
        #region IScriptStorage Members

        /// <summary>
        /// This is the pseudo-table a SQL Server trigger reads new row values from; the templates
        /// below refer to it by this same name.
        /// </summary>
        public String GetAliasInsertedTable()
        {
            return "inserted";
        }

        #region Triggers

        /// <summary>
        /// Trigger templates: {0} is the entity table, {1} its id column, {2} and {3} the SQL
        /// expressions of the entity type name and short name. The NOT_INDEX variants are for tables
        /// with a do_not_index_content flag, whose flagged rows have no entity_header_data row.
        /// </summary>
        protected static readonly string REMOVE_NOT_INDEXED_ENTITY =
                       "DELETE entity_header_data FROM entity_header_data, inserted" + Environment.NewLine +
                       "WHERE entity_header_data.id = inserted.{1} AND NOT (inserted.do_not_index_content IS NULL OR inserted.do_not_index_content = 0)" + Environment.NewLine;

        /// <summary>
        /// Removes the header row of every deleted row. Besides plain entities, it is shared by the
        /// folder, account, element registration, assignment, folder and folder access delete
        /// methods.
        /// </summary>
        protected virtual string DELETE_ENTITY_TRIGGER_TEMPLATE
        {
            get
            {
                // Every template first drops a trigger of the same name, then has a GO line, then
                // CREATE TRIGGER. GO is a batch separator of SQL Server tools, not T-SQL, and
                // CREATE TRIGGER must start its own batch, so whatever runs these scripts has to
                // split them at GO. Only {0} and {1} appear here because the delete methods pass
                // two format arguments; adding {2} would make String.Format throw FormatException.
                return "if exists(select * from sysobjects where type = 'TR' and name = 'DELETE_{0}')" + Environment.NewLine +
                       "DROP TRIGGER DELETE_{0}" + Environment.NewLine +
                       "GO" + Environment.NewLine +
                       "CREATE TRIGGER DELETE_{0} ON {0}" + Environment.NewLine +
                       "FOR DELETE AS" + Environment.NewLine +
                       "DELETE entity_header_data FROM  entity_header_data, deleted " + Environment.NewLine +
                       "WHERE    entity_header_data.id = deleted.{1}" + Environment.NewLine;
            }
        }

        /// <summary>
        /// Mirrors each updated entity row into entity_header_data and inserts header rows that are
        /// missing. The closing block runs only when COL_LENGTH finds a search_contents column on
        /// the table. It copies inserted into the temp table #inserted because the inserted
        /// pseudo-table cannot be read from the EXEC batch, while a temp table created by the
        /// trigger can. The {1} inside the EXEC string is filled by String.Format before the
        /// trigger exists, and any quote added inside that string would have to be doubled.
        /// </summary>
        protected virtual string UPDATE_ENTITY_TRIGGER_TEMPLATE
        {
            get
            {
                // The first guard returns when inserted or deleted is empty, as for an UPDATE that
                // matched no rows. The second returns when none of the mirrored columns is in the
                // statement's SET list; UPDATE(col) is true for a listed column even when its
                // value did not change. @rowCount must be read straight after the UPDATE. Example:
                // 5 rows are updated and 3 have header rows, so @rowCount is 3 against 5, and the
                // INSERT adds the 2 missing rows while NOT EXISTS keeps out the other 3.
                return "if exists(select * from sysobjects where type = 'TR' and name = 'UPDATE_{0}')" + Environment.NewLine +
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
        /// AFTER INSERT trigger for plain entities. Its guard lets it run only when inserted has
        /// rows and deleted has none. XACT_ABORT is set OFF before the TRY block. When the INSERT
        /// fails, for example because a header row with that id already exists, control passes to
        /// CATCH, which updates existing header rows and then inserts the ones still missing. The
        /// IF before the last INSERT has no BEGIN...END, so it governs only that one statement. The
        /// search_contents block works as in the update template.
        /// </summary>
        protected virtual string INSERT_ENTITY_TEMPLATE { get { return "if exists(select * from sysobjects where type = 'TR' and name = 'INSERT_{0}')" + Environment.NewLine +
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
        /// Folder variant of the update trigger. It also mirrors entity_folder_id,
        /// administrator_view_only and hidden, and those columns join the UPDATE() guard. Its row
        /// count and insert logic match UPDATE_ENTITY_TRIGGER_TEMPLATE, but it has no
        /// search_contents block.
        /// </summary>
        protected virtual string UPDATE_FOLDER_ENTITY_TRIGGER_TEMPLATE
        {
            get
            {
                // GetFolderEntityUpdateTrigger uses this when notIndexed is false. The assignment,
                // folder and folder access update methods always use it, so every such table needs
                // the three folder columns.
                return "if exists(select * from sysobjects where type = 'TR' and name = 'UPDATE_{0}')" + Environment.NewLine +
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
        /// Folder variant of the insert trigger. It has the same guard and TRY/CATCH flow as
        /// INSERT_ENTITY_TEMPLATE plus the three folder columns, and no search_contents block.
        /// </summary>
        protected virtual string INSERT_FOLDER_ENTITY_TRIGGER_TEMPLATE
        {
            get
            {
                // The INSERT column lists and SELECT lists are matched by position. A column added
                // to one must go in at the same place in the other, both in TRY and in the CATCH
                // copy, and in the update template too.
                return "if exists(select * from sysobjects where type = 'TR' and name = 'INSERT_{0}')" + Environment.NewLine +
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

        protected virtual string UPDATE_ENTITY_TRIGGER_TEMPLATE_NOT_INDEX
        {
            get
            {
                // do_not_index_content is not in the UPDATE() guard, so an UPDATE that sets only
                // that flag returns before the delete step and leaves header rows as they were.
                // NULL counts as not flagged, like 0.
                return "if exists(select * from sysobjects where type = 'TR' and name = 'UPDATE_{0}')" + Environment.NewLine +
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
        /// Insert trigger for entity tables with do_not_index_content. Flagged rows never get a
        /// header row, either in TRY or in CATCH. It has no search_contents block.
        /// </summary>
        protected virtual string INSERT_ENTITY_TEMPLATE_NOT_INDEX
        {
            get
            {
                // In CATCH, @updatedRowCount counts all inserted rows, flagged or not. So the
                // final INSERT runs whenever a row is flagged, and its WHERE then keeps flagged
                // and already present rows out.
                return "if exists(select * from sysobjects where type = 'TR' and name = 'INSERT_{0}')" + Environment.NewLine +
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
        /// Folder insert trigger for tables with do_not_index_content. It combines the three folder
        /// columns with the same flag filter in the TRY insert and in the CATCH update and insert.
        /// </summary>
        protected virtual string INSERT_FOLDER_ENTITY_TRIGGER_TEMPLATE_NOT_INDEX
        {
            get
            {
                return "if exists(select * from sysobjects where type = 'TR' and name = 'INSERT_{0}')" + Environment.NewLine +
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
        /// Folder update trigger for tables with do_not_index_content. Like
        /// UPDATE_ENTITY_TRIGGER_TEMPLATE_NOT_INDEX, it first deletes header rows of flagged rows
        /// and then updates and inserts only unflagged ones, also mirroring the three folder
        /// columns.
        /// </summary>
        protected virtual string UPDATE_FOLDER_ENTITY_TRIGGER_TEMPLATE_NOT_INDEX
        {
            get
            {
                // REMOVE_NOT_INDEXED_ENTITY contains only {1}, so concatenating it before
                // formatting needs no extra arguments; its {1} is filled with the same key column.
                return "if exists(select * from sysobjects where type = 'TR' and name = 'UPDATE_{0}')" + Environment.NewLine +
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
        /// The delete template needs only the table and key. Example: ("task", "task_id") gives a
        /// trigger DELETE_task on table task that matches header ids to deleted.task_id.
        /// </summary>
        public String GetEntityDeleteTrigger(String tableName, String pkName)
        {
            return String.Format(DELETE_ENTITY_TRIGGER_TEMPLATE, tableName, pkName);
        }

        /// <summary>
        /// notIndexed picks the variant for tables with do_not_index_content. entityTypeName and
        /// entityTypeShortName are pasted bare into {2} and {3} as SQL expressions, so a literal
        /// name must arrive already quoted, such as 'Task'.
        /// </summary>
        public String GetEntityInsertTrigger(String tableName, String pkName, String entityTypeName, String entityTypeShortName, bool notIndexed = false)
        {
            return String.Format(notIndexed ? INSERT_ENTITY_TEMPLATE_NOT_INDEX : INSERT_ENTITY_TEMPLATE, tableName, pkName, entityTypeName, entityTypeShortName);
        }

        public String GetEntityUpdateTrigger(String tableName, String pkName, String entityTypeName, String entityTypeShortName, bool notIndexed = false)
        {
            // Same selection and arguments as GetEntityInsertTrigger, returning the UPDATE trigger
            // script instead.
            return String.Format(notIndexed ? UPDATE_ENTITY_TRIGGER_TEMPLATE_NOT_INDEX : UPDATE_ENTITY_TRIGGER_TEMPLATE, tableName, pkName, entityTypeName, entityTypeShortName);
        }

        public String GetFolderEntityDeleteTrigger(String tableName, String pkName)
        {
            // Folder entities share the plain delete template; only their insert and update
            // scripts differ.
            return String.Format(DELETE_ENTITY_TRIGGER_TEMPLATE, tableName, pkName);
        }

        public String GetFolderEntityInsertTrigger(String tableName, String pkName, String entityTypeName, String entityTypeShortName, bool notIndexed = false)
        {
            // Chooses between the folder insert templates with and without the
            // do_not_index_content filter.
            return String.Format(notIndexed ? INSERT_FOLDER_ENTITY_TRIGGER_TEMPLATE_NOT_INDEX : INSERT_FOLDER_ENTITY_TRIGGER_TEMPLATE, tableName, pkName, entityTypeName, entityTypeShortName);
        }

        public String GetFolderEntityUpdateTrigger(String tableName, String pkName, String entityTypeName, String entityTypeShortName, bool notIndexed = false)
        {
            // Chooses between the folder update templates with and without the
            // do_not_index_content filter.
            return String.Format(notIndexed ? UPDATE_FOLDER_ENTITY_TRIGGER_TEMPLATE_NOT_INDEX : UPDATE_FOLDER_ENTITY_TRIGGER_TEMPLATE, tableName, pkName, entityTypeName, entityTypeShortName);
        }

        public String GetAccountDeleteTrigger(String tableName, String pkName)
        {
            // Accounts, element registrations and assignments all format
            // DELETE_ENTITY_TRIGGER_TEMPLATE, so overriding that property changes their delete
            // triggers as well.
            return String.Format(DELETE_ENTITY_TRIGGER_TEMPLATE, tableName, pkName);
        }

        public String GetElementRegistrationDeleteTrigger(String tableName, String pkName)
        {
            return String.Format(DELETE_ENTITY_TRIGGER_TEMPLATE, tableName, pkName);
        }

        public String GetAssignmentDeleteTrigger(String tableName, String pkName)
        {
            return String.Format(DELETE_ENTITY_TRIGGER_TEMPLATE, tableName, pkName);
        }

        // Assignments are entities in folders.
        public String GetAssignmentUpdateTrigger(String tableName, String pkName, String entityTypeName, String entityTypeShortName)
        {
            // Because the folder update template is used, the assignment table needs
            // entity_folder_id, administrator_view_only and hidden for the trigger to compile.
            return String.Format(UPDATE_FOLDER_ENTITY_TRIGGER_TEMPLATE, tableName, pkName, entityTypeName, entityTypeShortName);
        }

        public String GetAssignmentInsertTrigger(String tableName, String pkName, String entityTypeName, String entityTypeShortName)
        {
            // There is no notIndexed option here, so every inserted assignment row gets a header
            // row.
            return String.Format(INSERT_FOLDER_ENTITY_TRIGGER_TEMPLATE, tableName, pkName, entityTypeName, entityTypeShortName);
        }

        /// <summary>
        /// Removes what refers to the deleted folders: their header rows, the rows of the referring
        /// tables (table name to column) and their parent links.
        /// </summary>
        public String GetFolderDeleteTrigger(String tableName, String pkName, System.Collections.Generic.Dictionary<String, String> ref_tables)
        {
            // The extra DELETE statements are appended without GO, so they become part of the same
            // trigger body and run after the header rows are removed. Example: ref_tables {"doc":
            // "folder_id"} with pkName "id" adds DELETE doc FROM doc, deleted WHERE doc.folder_id
            // = deleted.id. A null dictionary adds nothing.
            String script = String.Format(DELETE_ENTITY_TRIGGER_TEMPLATE, tableName, pkName);
            foreach (System.Collections.Generic.KeyValuePair<String, String> reference in ref_tables ?? new System.Collections.Generic.Dictionary<String, String>())
            {
                script += String.Format("DELETE {0} FROM {0}, deleted WHERE {0}.{1} = deleted.{2}", reference.Key, reference.Value, pkName) + Environment.NewLine;
            }
            // Removes parent links in which a deleted folder is either the parent or the child.
            script += String.Format("DELETE folder_parent_xref FROM folder_parent_xref, deleted WHERE folder_parent_xref.folder_id = deleted.{0} OR folder_parent_xref.child_folder_id = deleted.{0}", pkName) + Environment.NewLine;
            return script;
        }

        public String GetFolderUpdateTrigger(String tableName, String pkName, String entityTypeName, String entityTypeShortName)
        {
            // Folders use the folder templates and have no notIndexed option.
            return String.Format(UPDATE_FOLDER_ENTITY_TRIGGER_TEMPLATE, tableName, pkName, entityTypeName, entityTypeShortName);
        }

        public String GetFolderInsertTrigger(String tableName, String pkName, String entityTypeName, String entityTypeShortName)
        {
            return String.Format(INSERT_FOLDER_ENTITY_TRIGGER_TEMPLATE, tableName, pkName, entityTypeName, entityTypeShortName);
        }

        public String GetFolderAccessDeleteTrigger(String tableName, String pkName)
        {
            return String.Format(DELETE_ENTITY_TRIGGER_TEMPLATE, tableName, pkName);
        }

        public String GetFolderAccessInsertTrigger(String tableName, String pkName, String entityTypeName, String entityTypeShortName)
        {
            // Folder access rows use the folder insert template, so that table also needs the
            // three folder columns.
            return String.Format(INSERT_FOLDER_ENTITY_TRIGGER_TEMPLATE, tableName, pkName, entityTypeName, entityTypeShortName);
        }

        public String GetFolderAccessUpdateTrigger(String tableName, String pkName, String entityTypeName, String entityTypeShortName)
        {
            return String.Format(UPDATE_FOLDER_ENTITY_TRIGGER_TEMPLATE, tableName, pkName, entityTypeName, entityTypeShortName);
        }

        public String GetLastScopedInsertedID()
        {
            // Returns the last identity value created in the current scope, so an identity
            // generated inside a trigger does not count. GetLastInsertedID, by contrast, uses
            // @@IDENTITY.
            return "SELECT SCOPE_IDENTITY()";
        }

        public String GetSequenceCreationScript(String sequenceName, int initialValue)
        {
            // Example: ("order_seq", 1000) gives CREATE SEQUENCE [order_seq] AS BIGINT START WITH
            // 1000 INCREMENT BY 1, so the first NEXT VALUE returns 1000.
            return String.Format("CREATE SEQUENCE [{0}] AS BIGINT START WITH {1} INCREMENT BY 1", sequenceName, initialValue);
        }

        public String GetNextIDSequenceNumberScript(String sequenceName)
        {
            // Returns one row with the next BIGINT; each call consumes a value even if the caller
            // discards it.
            return String.Format("SELECT NEXT VALUE FOR [{0}]", sequenceName);
        }

        public String GetDropDatabaseScript(String databaseName)
        {
            // The name is bracketed, so names with spaces or reserved words still parse.
            return String.Format("DROP DATABASE [{0}]", databaseName);
        }

        #endregion

        #region Database

        /// <summary>
        /// The collation is fixed, so every database created here is case-insensitive and
        /// accent-sensitive whatever the server default is. The name is put in double quotes, not
        /// brackets.
        /// </summary>
        private static String CREATE_TEMP_DB_SCRIPT_TEMPLATE = "   create database \"{0}\" COLLATE SQL_Latin1_General_CP1_CI_AS;";

        public virtual String GetCheckDataBaseScript(String databaseName)
        {
            // db_id returns NULL for an unknown name, so the query yields one row holding 0 when
            // the database is missing and 1 when it exists.
            return String.Format("with data (value) as ( select db_id('{0}')) select case when value is null then 0 when value is not null then 1 end from data ", databaseName);
        }

        public virtual String GetCreateDataBaseScript(String databaseName)
        {
            return String.Format(CREATE_TEMP_DB_SCRIPT_TEMPLATE, databaseName);
        }

        public String GetSetDatabaseRecoveryModelScript(String databaseName, DatabaseRecoveryModelEnum model)
        {
            // The enum member name is lowercased into the statement; a member named Simple gives
            // alter database [db] set recovery simple. Member names must therefore be valid
            // recovery model keywords.
            return String.Format(SET_DATABASE_RECOVERY_MODEL_SCRIPT_TEMPLATE, databaseName, model.ToString().ToLower());
        }

        private static String SET_DATABASE_RECOVERY_MODEL_SCRIPT_TEMPLATE = "alter database [{0}] set recovery {1}";

        public String GetShrinkDatabaseLogFileScript(String databaseName, int sizeMbs)
        {
            // Assumes the log file's logical name is the database name plus _log. Example:
            // ("Shop", 100) gives dbcc shrinkfile (N'Shop_log', 100), with the target size in
            // megabytes.
            String logFileName = String.Format("{0}_log", databaseName);
            return String.Format(SHRINK_DATABASE_LOG_FILE_SCRIPT_TEMPLATE, logFileName, sizeMbs);
        }

        private static String SHRINK_DATABASE_LOG_FILE_SCRIPT_TEMPLATE = "dbcc shrinkfile (N'{0}', {1})";




        #endregion

        #region Structure Check


        public String GetTables()
        {
            // Lists the base tables of the current database with schema and catalog; views are
            // left out.
            return "SELECT TABLE_NAME, TABLE_SCHEMA, TABLE_CATALOG FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'BASE TABLE'";
        }
        public String GetViews()
        {
            return "SELECT TABLE_NAME, TABLE_SCHEMA, TABLE_CATALOG FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'VIEW'";
        }

        public String GetTablesAndViews()
        {
            return "SELECT TABLE_NAME, TABLE_SCHEMA, TABLE_CATALOG FROM INFORMATION_SCHEMA.TABLES WHERE (TABLE_TYPE = 'VIEW' OR TABLE_TYPE = 'BASE TABLE')";
        }

        /// <summary>
        /// An empty or null schemaName makes the filter SCHEMA_NAME(), the current user's default
        /// schema; otherwise the name is quoted. For ("users", "") the query ends TABLE_SCHEMA =
        /// SCHEMA_NAME() AND TABLE_NAME = 'users' and returns one row with 1 when the table exists,
        /// no row otherwise.
        /// </summary>
        public String DoesTableExist(String name, String schemaName)
        {
            String filterSchemaName; 
            if (!string.IsNullOrEmpty(schemaName))
            {
                filterSchemaName = $"'{schemaName}'";
            }
            else
            {
                filterSchemaName = "SCHEMA_NAME()";
            }
            return $"SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'BASE TABLE'  AND TABLE_SCHEMA = {filterSchemaName} AND TABLE_NAME = '{name}'";
        }
        /// <summary>
        /// Unlike DoesTableExist, this returns count(*), so there is always one row, holding 0 or 1
        /// for a given schema and name.
        /// </summary>
        public String DoesViewExist(String name, String schemaName)
        {
            String filterSchemaName;
            if (!string.IsNullOrEmpty(schemaName))
            {
                filterSchemaName = $"'{schemaName}'";
            }
            else
            {
                filterSchemaName = "SCHEMA_NAME()";
            }return $"SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'VIEW'  AND TABLE_SCHEMA = {filterSchemaName} AND TABLE_NAME = '{name}'";
        }
        /// <summary>
        /// Despite the name, this matches both base tables and views.
        /// </summary>
        public String GetTable(String tableName, String schemaName)
        {
            String filterSchemaName;
            if (!string.IsNullOrEmpty(schemaName))
            {
                filterSchemaName = $"'{schemaName}'";
            }
            else
            {
                filterSchemaName = "SCHEMA_NAME()";
            }
            return $"SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE (TABLE_TYPE = 'BASE TABLE' OR TABLE_TYPE = 'VIEW') AND TABLE_SCHEMA = {filterSchemaName} AND TABLE_NAME = '{tableName}'";
        }

        public String GetColumns()
        {
            // Every column of every table and view in the current database, with no filter.
            return "SELECT * FROM INFORMATION_SCHEMA.COLUMNS";
        }
        /// <summary>
        /// Same schema fallback as DoesTableExist; one row per column of the table.
        /// </summary>
        public String GetColumns(string tableName, string schemaName)
        {
            String filterSchemaName;
            if (!string.IsNullOrEmpty(schemaName))
            {
                filterSchemaName = $"'{schemaName}'";
            }
            else
            {
                filterSchemaName = "SCHEMA_NAME()";
            }
            return $"SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = '{tableName}' and TABLE_SCHEMA = {filterSchemaName}";
        }
        /// <summary>
        /// Returns one row when the column exists in that table and schema, none otherwise.
        /// </summary>
        public String GetColumn(string columnName, string tableName, string schemaName)
        {
            String filterSchemaName;
            if (!string.IsNullOrEmpty(schemaName))
            {
                filterSchemaName = $"'{schemaName}'";
            }
            else
            {
                filterSchemaName = "SCHEMA_NAME()";
            }
            return $"SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = '{tableName}' and TABLE_SCHEMA = {filterSchemaName} and COLUMN_NAME = '{columnName}'";
        }
        public String GetProcedures()
        {
            // Stored procedures only; ROUTINE_TYPE filters out functions.
            return "SELECT * FROM INFORMATION_SCHEMA.ROUTINES WHERE ROUTINE_TYPE = 'PROCEDURE'";
        }

        /// <summary>
        /// procedureName is matched against SPECIFIC_NAME, with the same schema fallback as the
        /// other lookups.
        /// </summary>
        public String GetParameters(String procedureName, string schemaName)
        {
            String filterSchemaName;
            if (!string.IsNullOrEmpty(schemaName))
            {
                filterSchemaName = $"'{schemaName}'";
            }
            else
            {
                filterSchemaName = "SCHEMA_NAME()";
            }
            return $"select * from INFORMATION_SCHEMA.PARAMETERS where SPECIFIC_NAME = '{procedureName}' AND SPECIFIC_SCHEMA = {filterSchemaName}";
        }
        public String GetPrimaryKeys()
        {
            // Joins key columns to primary key constraints by constraint name and schema, so a
            // composite key yields one row per column, for all tables.
            String query = "SELECT tc.TABLE_NAME, tc.TABLE_SCHEMA, tc.TABLE_CATALOG, cu.COLUMN_NAME FROM " +
                " INFORMATION_SCHEMA.KEY_COLUMN_USAGE cu, " +
                " INFORMATION_SCHEMA.TABLE_CONSTRAINTS tc WHERE " +
                " tc.CONSTRAINT_TYPE = 'PRIMARY KEY' " +
                " AND tc.CONSTRAINT_NAME = cu.CONSTRAINT_NAME " +
                " AND tc.TABLE_SCHEMA = cu.TABLE_SCHEMA ";
                
            return query;
        }
        public String GetPrimaryKeys(String tableName, String schemaName = null)
        {

            String filterSchemaName;
            if (!string.IsNullOrEmpty(schemaName))
            {
                filterSchemaName = $"'{schemaName}'";
            }
            else
            {
                filterSchemaName = "SCHEMA_NAME()";
            }
            String query = "SELECT cu.COLUMN_NAME FROM " +
                " INFORMATION_SCHEMA.KEY_COLUMN_USAGE cu, " +
                " INFORMATION_SCHEMA.TABLE_CONSTRAINTS tc WHERE " +
                " tc.CONSTRAINT_TYPE = 'PRIMARY KEY' " +
                " AND tc.CONSTRAINT_NAME = cu.CONSTRAINT_NAME " +
                " AND tc.TABLE_SCHEMA = cu.TABLE_SCHEMA " +
                " AND tc.TABLE_SCHEMA = {1} " +
                " AND tc.TABLE_NAME = '{0}'";
            // {0} is the table name and {1} the schema filter; the fallback SCHEMA_NAME() is
            // written bare so the server evaluates it.
            return String.Format(query, tableName, filterSchemaName);
        }
        public String GetIdentityColumn(String tableName, string schemaName)
        {
            String filterSchemaName;
            if (!string.IsNullOrEmpty(schemaName))
            {
                filterSchemaName = $"'{schemaName}'";
            }
            else
            {
                filterSchemaName = "SCHEMA_NAME()";
            }
            // COLUMNPROPERTY needs an object id, which is built from each row's bracketed schema
            // and table name. A table has at most one identity column, so this returns one row or
            // none.
            String sql =
                "SELECT " +
                " c.COLUMN_NAME " +
                "FROM " +
                " INFORMATION_SCHEMA.COLUMNS c " +
                " WHERE " +
                " COLUMNPROPERTY(OBJECT_ID('[' + c.TABLE_SCHEMA + '].[' + c.TABLE_NAME + ']'), c.COLUMN_NAME, 'IsIdentity') = 1 " +
                " AND TABLE_NAME = '{0}' AND TABLE_SCHEMA = {1} ";
            return String.Format(sql, tableName, filterSchemaName);
        }
        /// <summary>
        /// In MSSQL the way to retrieve the last inserded ID is to call the @@IDENTITY, the parameters are not used
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="schemaName"></param>
        /// <returns></returns>
        public String GetLastInsertedID(String tableName, string schemaName)
        {

            // @@IDENTITY is the session's last identity value from any scope, including one
            // generated inside a trigger fired by the insert.
            string query = "select @@IDENTITY as LastValue;";
            return query;

        }

        /// <summary>
        /// Retrieves triggers for a table in the specified schema.
        /// The returned table contains the trigger_name column for each trigger.
        /// </summary>
        /// <param name="tableName">The table to get triggers for.</param>
        /// <param name="schemaName">The name of the schema (null defaults to the current schema).</param>
        /// <returns></returns>
        public string GetTriggers(string tableName, string schemaName)
        {
            String filterSchemaName;
            if (!string.IsNullOrEmpty(schemaName))
            {
                filterSchemaName = $"'{schemaName}'";
            }
            else
            {
                filterSchemaName = "SCHEMA_NAME()";
            }
            // Joins triggers to their parent table and that table's schema, giving one row per
            // trigger on the table.
            string query = "select tr.name trigger_name from sys.triggers tr , sys.tables tb, sys.schemas sc " +
                " where tr.parent_id = tb.object_id and tb.schema_id = sc.schema_id and sc.name = {0} and tb.name = '{1}'";
            // Here {0} is the schema filter and {1} the table, the reverse of the placeholder
            // order in GetPrimaryKeys.
            return String.Format(query, filterSchemaName, tableName);
        }
        public string GetRenameTable(string schemaName, string oldName, string newName)
        {
            // Only the old name can carry a schema, since sp_rename takes the new name without
            // one. Example: ("dbo", "a", "b") gives EXEC sp_rename 'dbo.a', 'b';.
            if (string.IsNullOrEmpty(schemaName))
                return String.Format("EXEC sp_rename '{0}', '{1}';", oldName, newName);
            else
                return String.Format("EXEC sp_rename '{0}.{1}', '{2}';", schemaName, oldName, newName);
        }
        public string GetDropTrigger(string schemaName, string triggerName)
        {
            // OBJECT_ID with type TR returns NULL when the trigger is absent, so the script does
            // nothing instead of raising an error.
            if (string.IsNullOrEmpty(schemaName))
                return String.Format("IF OBJECT_ID ('{0}', 'TR') IS NOT NULL DROP TRIGGER {0}", triggerName);
            else
                return String.Format("IF OBJECT_ID ('{0}.{1}', 'TR') IS NOT NULL DROP TRIGGER {0}.{1}", schemaName, triggerName);
        }
        public virtual String GetDatabaseSizeScript(String databaseName)
        {
            // size counts 8 KB pages, so size*8 is kilobytes and /1024 megabytes, with integer
            // division: 1300 pages give 10400 KB and 10 MB. type_desc ROWS keeps log files out,
            // and a database with several data files yields one row per file.
            return String.Format("SELECT (size*8)/1024 SizeMB FROM sys.master_files WHERE database_id = DB_ID('{0}') and type_desc = 'ROWS'", databaseName);
           
        }
        public String GetBackupDatabaseToFileScript(String dbName, String filePath)
        {
            // The database name is written bare; the path sits inside single quotes.
            return String.Format("Backup Database {0} to Disk='{1}'", dbName, filePath);
        }

        public String GetRenameDatabaseScript(String oldDatabaseName, String newDatabaseName)
        {
            // Both names go in double quotes rather than brackets.
            return String.Format("ALTER DATABASE \"{0}\" MODIFY NAME = \"{1}\"", oldDatabaseName, newDatabaseName);
        }
        #endregion

        #region Structure Create

        public String GetRenameField(String tableName, String oldName, TableStructure.TableFieldStructure field)
        {
            // The table and old column name are joined as table.column and the new name is taken
            // from field.Name; 'COLUMN' tells sp_rename that the object is a column.
            return String.Format("EXEC sp_rename '{0}.{1}', '{2}', 'COLUMN';", tableName, oldName, field.Name);
        }
        public String GetCreateTable(TableStructure table)
        {
            // Writes one definition per field: bracketed name, type, NULL or NOT NULL and an
            // optional default. Example: id int not nullable and name nvarchar(50) nullable with
            // default "x" give CREATE TABLE [t]([id] int NOT NULL , [name] nvarchar(50) NULL
            // DEFAULT 'x').
            String sql = String.Format("CREATE TABLE [{0}](", table.TableName);

            foreach (TableStructure.TableFieldStructure field in table.Fields)
            {
                sql += String.Format("[{0}] {1} ", field.Name, field.FieldDBType);
                sql += (field.Nullable) ? "NULL " : "NOT NULL ";
                // A string default, including an empty one, is wrapped in quotes. Any other
                // non-null value is written as is.
                if (field.DefaultValue != null && field.DefaultValue is String)
                    sql += String.Format("DEFAULT '{0}'", field.DefaultValue);
                else if (field.DefaultValue != null)
                    sql += "DEFAULT " + field.DefaultValue.ToString();

                // The comma is left off after the field at the last position of table.Fields.
                if (table.Fields.IndexOf(field) != table.Fields.Count - 1) sql += ", ";
            }

            sql += ")";

            return sql;
        }

        public virtual String GetCreateIndex(TableStructure.TableIndex index, String tableName)
        {
            // Primary and unique keys become constraints added with ALTER TABLE; any other index
            // replaces the whole prefix with CREATE NONCLUSTERED INDEX. Example: a unique index ux
            // on fields a and b of table t gives ALTER TABLE [t] ADD CONSTRAINT [ux] UNIQUE
            // NONCLUSTERED ([a], [b]) followed by the WITH options.
            String sql = String.Format("ALTER TABLE [{0}] ADD CONSTRAINT [{1}] ", tableName, index.IndexName);
            if (index.IndexIsPrimary) sql += "PRIMARY KEY NONCLUSTERED (";
            else if (index.IndexIsUnique) sql += "UNIQUE NONCLUSTERED (";
            else sql = String.Format("CREATE NONCLUSTERED INDEX [{0}] ON [{1}] (", index.IndexName, tableName);

            // Field names are bracketed and comma-separated in the given order, which becomes the
            // key order of the index.
            for (int i = 0; i < index.Fields.Length; i++)
            {
                sql += "[" + index.Fields[i] + "]";
                if (i != index.Fields.Length - 1) sql += ", ";
            }

            // All three forms share these options: sort in the user database, reject duplicate
            // keys with an error, and build offline.
            sql += ")WITH (SORT_IN_TEMPDB = OFF, IGNORE_DUP_KEY = OFF, ONLINE = OFF)";
            return sql;
        }

        public String GetCreateColumn(TableStructure.TableFieldStructure field, String tableName)
        {
            // The column definition has the same shape as in GetCreateTable, added to an existing
            // table.
            String sql = String.Format("ALTER TABLE [{0}] ADD [{1}] {2} ", tableName, field.Name, field.FieldDBType);
            sql += (field.Nullable) ? "NULL " : "NOT NULL ";
            // Unlike GetCreateTable, only a non-empty string default is written, and without
            // quotes, so the string must already be a SQL expression such as 0 or 'abc';
            // non-string defaults are dropped. A NOT NULL column added to a table that has rows
            // needs such a default.
            if (field.DefaultValue != null && field.DefaultValue is String && (field.DefaultValue as String) != "")
                sql += "DEFAULT " + field.DefaultValue.ToString();
            return sql;
        }

        public String GetCreateColumns(TableStructure.TableFieldStructure[] fields, String tableName)
        {
            // Applies the GetCreateColumn default rule to each field and joins the definitions
            // with commas into one ALTER TABLE ... ADD. Example, spacing aside: a int nullable and
            // b bit not nullable with default "0" give ALTER TABLE [t] ADD [a] int NULL ,[b] bit
            // NOT NULL DEFAULT 0.
            String commaedFields =
                String.Join(",", fields.Select(f =>
                    String.Format("[{0}] {1} {2} {3}", f.Name, f.FieldDBType, (f.Nullable ? "NULL " : "NOT NULL "),
                        (f.DefaultValue != null && f.DefaultValue is String && (f.DefaultValue as String) != "") ?
                                        "DEFAULT " + f.DefaultValue.ToString() : "")
                    ));
            return String.Format("ALTER TABLE [{0}] ADD {1} ", tableName, commaedFields);
        }
        #endregion

        #region Structure Drop

        public String GetDropIndexStatement(TableStructure.TableIndex index, String tableName)
        {
            // GetCreateIndex makes primary and unique indexes constraints, so they are removed
            // with DROP CONSTRAINT; other indexes use DROP INDEX.
            String sql = String.Format("DROP INDEX [{0}] ON [{1}]", index.IndexName, tableName);
            if (index.IndexIsPrimary || index.IndexIsUnique)
                sql = String.Format("ALTER TABLE [{0}] DROP CONSTRAINT [{1}]", tableName, index.IndexName);
            return sql;
        }

        public String GetDropTableScript(String tableName, String schemaName)
        {
            // With a schema the name is schema-qualified; otherwise the server resolves it against
            // the default schema.
            if (!String.IsNullOrEmpty(schemaName))
                return String.Format("DROP TABLE [{0}].[{1}]", schemaName, tableName);

            return String.Format("DROP TABLE [{0}]", tableName);
        }

        #endregion
        #endregion


        public String GetCurrentShema()
        {
            // One row whose column is named SCHEMA_NAME, holding the current user's default
            // schema.
            return "SELECT SCHEMA_NAME() SCHEMA_NAME";
        }

        internal string GetDefaultDataPathScript()
        {
            // One row whose DefaultFile column holds the instance's default data directory.
            return "SELECT SERVERPROPERTY('instancedefaultdatapath') AS [DefaultFile]";
        }

        internal string GetBackupDirectoryScript()
        {
           // Reads the instance's BackupDirectory registry value through xp_instance_regread; the
           // doubled C# backslashes become single ones in the SQL.
           return "EXECUTE [master].dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE', N'SOFTWARE\\Microsoft\\MSSQLServer\\MSSQLServer', N'BackupDirectory'";
        }

        public string GetGetDatabaseFilePathScript()
        {
            // Physical paths of the current database's data files; TYPE 0 keeps log files out.
            return "SELECT physical_name FROM sys.database_files WHERE TYPE = 0";
        }

        public string GetCopyDatabaseScript(string backupPath, string newDatabaseName, string oldDatabaseName, string restorePath)
        {

         // {0} is the backup file, {1} the new database, {2} the old one and {3} the restore
         // folder. The script backs up the old database, restores it under the new name with its
         // files moved, then renames the logical files. It assumes the logical names are the old
         // name and old name plus _log. restorePath is joined without a separator, so with
         // D:\Data\ and new name Copy the data file becomes D:\Data\Copy.mdf.
         return String.Format("BACKUP DATABASE {2} TO DISK='{0}' RESTORE DATABASE {1} FROM DISK='{0}' " +
            "WITH MOVE '{2}' TO '{3}{1}.mdf', MOVE '{2}_log' TO '{3}{1}_log.ldf' " +
                    "ALTER DATABASE {1} MODIFY FILE (NAME = {2}, NEWNAME = {1}) " +
                    "ALTER DATABASE {1} MODIFY FILE (NAME = {2}_log, NEWNAME = {1}_log)", backupPath, newDatabaseName, oldDatabaseName, restorePath);

        }

        public string GetRestoreDatabaseWithNewNameScript(string backupPath, string newDatabaseName, string oldDatabaseName, string restorePath)
        {
            // Runs the same restore, move and rename steps as GetCopyDatabaseScript without the
            // initial backup. So backupPath must already hold a backup whose logical files are
            // named after oldDatabaseName.
            return String.Format("RESTORE DATABASE {1} FROM DISK='{0}' " +
                    "WITH MOVE '{2}' TO '{3}{1}.mdf', MOVE '{2}_log' TO '{3}{1}_log.ldf' " +
                    "ALTER DATABASE {1} MODIFY FILE (NAME = {2}, NEWNAME = {1}) " +
                    "ALTER DATABASE {1} MODIFY FILE (NAME = {2}_log, NEWNAME = {1}_log)",
                    backupPath, newDatabaseName, oldDatabaseName, restorePath);

        }
    }
}
