/*
 * ORM trigger attribute that builds, for the marked entity's table, database-specific SQL for an
 * insert trigger that keeps at most one row per non-null alternate_id, so a later insert with the
 * same alternate_id replaces the earlier row. It yields SQL only for MSSQL, Azure and Postgres.
 * Every other database type gets an empty string, and so do the update and delete triggers.
 */
using TorveNor.Data.ORMapper;
using System;

namespace TorveNor.ServiceLayer.Services.Statistics
{
	class UniqueAlternateIDTriggerAttribute : AbstractORMTriggerAttribute
	{
		public override string GetAddTrigger(Type t)
		{
			if (t == null)
				throw new ArgumentNullException("t");

			// Throws for a type without ORMEntityAttribute or without a table name, because the
			// table name is written into the trigger text.
			var ormEntityAttribute = ORMEntityAttribute.Of(t);
			if (ormEntityAttribute == null) throw new LoggedException(string.Format("type '{0}' is not marked with ORMEntityAttribute", t.FullName));

			var tableName = ormEntityAttribute.GetTableName(t);
			if (tableName == null) throw new LoggedException("table name cannot be null. Type : " + t.FullName);


			// The SQL Server form takes the place of the insert: it first deletes existing rows
			// that share a non-null alternate_id with the new rows, then inserts the new rows. For
			// example, a row with alternate_id A and no end time is removed when a row with
			// alternate_id A and an end time is inserted.
			switch (Settings.GetSettings().DataBaseType)
			{
				case DataBaseTypeEnum.MSSQL:
				case DataBaseTypeEnum.AZURE:
					return string.Format(@"if exists(select * from sysobjects where type = 'TR' and uid = SCHEMA_ID(SCHEMA_NAME()) and name = 'INSERT_{0}')
DROP TRIGGER INSERT_{0}
GO
CREATE TRIGGER INSERT_{0} ON {0}
 INSTEAD OF INSERT
 NOT FOR REPLICATION AS BEGIN
IF EXISTS(SELECT 1 FROM inserted WHERE alternate_id IS NOT NULL) 
BEGIN 
DELETE {0} WHERE alternate_id IN(SELECT alternate_id FROM inserted WHERE alternate_id IS NOT NULL); 
END 
INSERT INTO {0} SELECT* FROM inserted; 
DELETE client_statistic 
  WHERE end_date_time IS NULL
  AND alternate_id IN(SELECT alternate_id FROM inserted WHERE alternate_id IS NOT NULL AND end_date_time IS NOT NULL);
END
", tableName);
				// The Postgres form runs for each row before the insert and deletes older rows
				// with the same alternate_id. The trigger is then disabled and re-enabled as a
				// REPLICA trigger, which in Postgres fires only when the session's
				// session_replication_role is replica.
				case DataBaseTypeEnum.POSTGRES:
					return @"DO $_$
                            BEGIN
		                        CREATE OR REPLACE FUNCTION INSERT_" + tableName + @"() returns trigger AS $$ 
                                            BEGIN
                                                IF NEW.alternate_id IS NOT NULL THEN
                        	                        DELETE FROM " + tableName + @" WHERE alternate_id = NEW.alternate_id;  
						                        END IF;
                                                    DELETE FROM " + tableName + @" 
                                                    WHERE end_date_time IS NULL 
                                                    AND NEW.alternate_id IS NOT NULL AND NEW.end_date_time IS NOT NULL AND alternate_id = NEW.alternate_id;
                                                    RETURN NEW;
					                        END
                  	                        $$ LANGUAGE plpgsql;
                                DROP TRIGGER IF EXISTS INSERT_" + tableName + @" ON client_statistic;
		                        CREATE TRIGGER INSERT_" + tableName + @" BEFORE INSERT ON " + tableName + @"
			                        FOR EACH ROW EXECUTE function INSERT_" + tableName + @"();
                                ALTER TABLE " + tableName + @" DISABLE TRIGGER INSERT_" + tableName + @";
                                ALTER TABLE " + tableName + @" ENABLE REPLICA TRIGGER INSERT_" + tableName + @";
                            END;
                            $_$;";
				default:
					return "";
			}
		}

		public override string GetUpdateTrigger(Type t)
		{
			return "";
		}

		public override string GetDeleteTrigger(Type t)
		{
			return "";
		}
	}
}
