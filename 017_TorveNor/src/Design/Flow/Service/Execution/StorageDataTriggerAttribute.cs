/*
 * Produces the SQL for the ORM triggers of an entity type: none for insert or update, and for
 * delete a trigger that removes the flow_data_delta_storage rows whose primary_flow_tracking_id
 * equals the deleted row's primary key. Table and key names come from the type's
 * ORMEntityAttribute, and the script text depends on the configured database type.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.Service.Execution
{
	internal class StorageDataTriggerAttribute : AbstractORMTriggerAttribute
    {
        public override string GetAddTrigger(Type t)
        {
            return "";
        }

        public override string GetUpdateTrigger(Type t)
        {
            return "";
        }

        public override string GetDeleteTrigger(Type t)
        {
			// A null type, a type without ORMEntityAttribute, or a null table or key name throws
			// before any SQL is built.
			if(t == null)
            {
                throw new ArgumentNullException("t");
            }

            if(ORMEntityAttribute.Of(t) == null)
            {
                throw new LoggedException(String.Format("type '{0}' is not marked with ORMEntityAttribute", t.FullName));
            }

            string tableName = ORMEntityAttribute.Of(t).GetTableName(t);

            if (tableName == null)
            {
                throw new LoggedException("table name cannot be null. Type : " + t.FullName);
            }

            string primaryKeyName = ORMEntityAttribute.Of(t).GetKeyName(t);

            if (primaryKeyName == null)
            {
                throw new LoggedException("primary key name cannot be null. Type : " + t.FullName);
            }
            switch (Settings.GetSettings().DataBaseType)
            {
                case DataBaseTypeEnum.MSSQL:
                    // GO is a client batch separator, not a T-SQL statement, so this script must
                    // be run by something that splits batches. It also lets CREATE TRIGGER start
                    // its own batch after the conditional drop.
                    return String.Format
                    (
                        "if exists(select * from sysobjects where type = 'TR' and uid = SCHEMA_ID(SCHEMA_NAME()) and name = 'DELETE_{0}')" + Environment.NewLine +
                        "DROP TRIGGER DELETE_{0}" + Environment.NewLine +
                        "GO" + Environment.NewLine +
                        "CREATE TRIGGER DELETE_{0} ON {0}" + Environment.NewLine +
                        "FOR DELETE" + Environment.NewLine +
                        "  NOT FOR REPLICATION AS" + Environment.NewLine +
                        "DELETE flow_data_delta_storage FROM  flow_data_delta_storage, deleted " + Environment.NewLine +
                        "WHERE    flow_data_delta_storage.primary_flow_tracking_id = deleted.{1}" + Environment.NewLine,
                        tableName, primaryKeyName);
                case DataBaseTypeEnum.ORACLE:
                    // Builds a row-level AFTER DELETE trigger named with a _DT suffix, which reads
                    // the deleted key through :old; CREATE OR REPLACE makes reruns overwrite it.
                    return String.Format("CREATE OR REPLACE" + Environment.NewLine +
                        "    TRIGGER {0}_DT  AFTER DELETE ON {0} " + Environment.NewLine +
                        "    FOR EACH ROW BEGIN" + Environment.NewLine +
                        " DELETE FROM flow_data_delta_storage  WHERE flow_data_delta_storage.primary_flow_tracking_id = :old.{1};" + Environment.NewLine +
                        "END;", tableName, primaryKeyName);
                case DataBaseTypeEnum.POSTGRES:
                    // The trigger function and the trigger are recreated in one DO block. The
                    // final two ALTER TABLE statements leave the trigger firing only when
                    // session_replication_role is set to replica.
                    return @"DO $_$
                        BEGIN
		                        CREATE OR REPLACE FUNCTION DELETE_" + tableName + @"() returns trigger AS $$ 
                                            BEGIN
                                                DELETE FROM flow_data_delta_storage
                                                    WHERE flow_data_delta_storage.primary_flow_tracking_id = OLD." + primaryKeyName + @";
                                                RETURN OLD;
					                        END
                  	                        $$ LANGUAGE plpgsql; 
                                DROP TRIGGER IF EXISTS DELETE_" + tableName + " ON " + tableName + @";
		                        CREATE TRIGGER DELETE_" + tableName + @" BEFORE DELETE ON " + tableName + @" FOR EACH ROW
			                        EXECUTE function DELETE_" + tableName + @"();
                                ALTER TABLE " + tableName + @" DISABLE TRIGGER DELETE_" + tableName + @";
                                ALTER TABLE " + tableName + @" ENABLE REPLICA TRIGGER DELETE_" + tableName + @";
                        END;
                        $_$;";
                // Other database types get an empty string, the same value the add and update
                // methods return.
                default:
                    return "";
            }
            
        }
    }
}
