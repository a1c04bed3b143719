/*
 * Builds the SQL text for the insert, update and delete triggers on the job schedule table. These
 * triggers keep job_pending rows in step with each schedule's active flag, run_when and queue
 * override, and remove a schedule's log, pending and assignment rows when it is deleted. Each
 * method starts from the folder-entity trigger text that the database driver's script storage
 * builds for the names from PrepareTriggerParams, then appends job-specific SQL. PostgreSQL gets
 * one of the three string fields: a DO block that defines a plpgsql function and a row-level AFTER
 * trigger on "job_schedule". Any other driver gets T-SQL statements appended that work on the
 * inserted and deleted pseudo-tables.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using System;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    /// <summary>
    /// A database trigger based around the <see cref="JobSchedule"/>
    /// and <see cref="JobPending"/> tables, to enqueue
    /// jobs to their respective queues when they are run.
    /// </summary>
    public class ORMJobScheduleTriggerAttribute : ORMFolderEntityTriggerAttribute
    {
        /// <inheritdoc/>
        public override string GetAddTrigger(Type t)
        {
            // The JobScheduleLog and JobPending types are checked before any trigger text is built,
            // because the triggers on this table write to job_schedule_log and job_pending.
            DynamicORM orm = new();
            orm.CheckType(typeof(JobScheduleLog), true);
            orm.CheckType(typeof(JobPending), true);

            // The inherited PrepareTriggerParams fills the table, key, folder field and review
            // status field names from t, but these names feed only the base script; the appended
            // job SQL uses fixed table and column names whatever type is passed.
            PrepareTriggerParams(t, out string tableName, out string primaryKeyName, out string folderFieldName, out string reviewStatusFieldName);
            // The job_pending SQL is concatenated straight onto the end of this base text with no
            // separator, so both run as one script.
            string createTriggerQuery = DynamicORM.DatabaseDriver.ScriptStorage.GetFolderEntityInsertTrigger(tableName, primaryKeyName, folderFieldName, reviewStatusFieldName, false);
            if (DynamicORM.DatabaseDriver is PostgreSqlDatabase)
            {
                // The appended DO block creates ins_pending_job_schedule_trig and an AFTER INSERT
                // trigger that runs once per row, adding a pending row only when NEW.active is
                // true and run_when is set, with UUID_GENERATE_V4 supplying the id.
                createTriggerQuery += PENDING_JOB_INSERT_TRIGGER_FOR_POSTGRES;
            }
            else
            {
                // The statement is set-based because inserted may hold many rows from one
                // statement. It adds one pending row per new schedule that is active and has a
                // run_when, copying start and queue override and setting failure to 0; for
                // example, inserting three schedules of which two are active with a run_when
                // yields two job_pending rows.
                createTriggerQuery += "insert into job_pending (id, job_id, scheduled_start, queue_name, failure) \r\n                                    SELECT NEWID(), job_schedule_id, inserted.run_when, inserted.override_job_queue_name, 0\r\n                                    FROM inserted where inserted.active = 1 and inserted.run_when is not null";
            }
            return createTriggerQuery;
        }

        /// <inheritdoc/>
        public override string GetUpdateTrigger(Type t)
        {
            DynamicORM orm = new();
            orm.CheckType(typeof(JobScheduleLog), true);

            PrepareTriggerParams(t, out string tableName, out string primaryKeyName, out string folderFieldName, out string reviewStatusFieldName);

            string createTriggerQuery = DynamicORM.DatabaseDriver.ScriptStorage.GetFolderEntityUpdateTrigger(tableName, primaryKeyName, folderFieldName, reviewStatusFieldName, false);

            // Replace widens the base update trigger's column test so that an UPDATE whose SET
            // list touches only active still passes it; the match is on exact text, so if the base
            // script lacks "OR UPDATE(state)" nothing changes.
            createTriggerQuery = createTriggerQuery.Replace("OR UPDATE(state)", "OR UPDATE(state) OR UPDATE(active)");
            if (DynamicORM.DatabaseDriver is PostgreSqlDatabase)
            {
                // Here the whole update logic lives in one function,
                // upd_pending_job_schedule_trig, run once per updated row and comparing OLD with
                // NEW.
                createTriggerQuery += PENDING_JOB_UPDATE_TRIGGER_FOR_POSTGRES;
            }
            else
            {
                // @n is declared once in this block and reused by the three blocks after it, so
                // this block must stay first. It counts rows that went from active 1 to 0 or null
                // and, if any exist, deletes every job_pending row whose job_id is one of those
                // schedules; for example, a schedule updated from active 1 to null loses its
                // pending rows.
                createTriggerQuery += @"declare @n int;" + Environment.NewLine + " --remove pending for disable job" + Environment.NewLine + @"set @n = 0;" + Environment.NewLine +
                    @"            select @n = count(*) from" + Environment.NewLine +
                    @"            inserted i, deleted d" + Environment.NewLine + @"where" + Environment.NewLine +
                    @"    (i.job_schedule_id = d.job_schedule_id) and" + Environment.NewLine +
                    @"    (i.active = 0 or i.active is null) and d.active = 1;" + Environment.NewLine +
                    @"            if @n > 0" + Environment.NewLine +
                    @"                delete jl from" + Environment.NewLine +
                    @"        job_pending jl," + Environment.NewLine +
                    @"        (select i.job_schedule_id from inserted i, deleted d" + Environment.NewLine +
                    @"            where" + Environment.NewLine +
                    @"            (i.job_schedule_id = d.job_schedule_id) and" + Environment.NewLine +
                    @"            (i.active = 0 or i.active is null) and d.active = 1) disableJobs" + Environment.NewLine +
                    @"    where" + Environment.NewLine +
                    @"        disableJobs.job_schedule_id = jl.job_id;";

                // Rows whose old active was 0 or null and whose new active is 1 with a run_when
                // get one pending row, taking start and queue from the new values. The not exists
                // test stops a schedule that already has any job_pending row from getting a second
                // one.
                createTriggerQuery += @"--insert pending for active job" + Environment.NewLine + @"set @n = 0;" + Environment.NewLine +
                    @"            select @n = count(*) from" + Environment.NewLine +
                    @"            inserted i, deleted d" + Environment.NewLine + @"where" + Environment.NewLine +
                    @"    (i.job_schedule_id = d.job_schedule_id) and" + Environment.NewLine +
                    @"    (d.active = 0 or d.active is null) and i.active = 1 and" + Environment.NewLine +
                    @"    i.run_when is not null;" + Environment.NewLine +
                    @"            if @n > 0" + Environment.NewLine +
                    @"        insert into job_pending" + Environment.NewLine +
                    @"            (id, job_id, scheduled_start, queue_name, failure)" + Environment.NewLine +
                    @"        select NewId(), i.job_schedule_id, i.run_when, i.override_job_queue_name, 0 from" + Environment.NewLine +
                    @"            inserted i, deleted d" + Environment.NewLine +
                    @"            where" + Environment.NewLine +
                    @"            (i.job_schedule_id = d.job_schedule_id) and" + Environment.NewLine +
                    @"            (d.active = 0 or d.active is null) and i.active = 1 and" + Environment.NewLine +
                    @"            i.run_when is not null and" + Environment.NewLine +
                    @"            not exists(select 1 from job_pending where job_pending.job_id = i.job_schedule_id );" + Environment.NewLine;

                // The three OR clauses compare the queue override while treating null as a value,
                // since != alone is unknown when either side is null; for example, old null and
                // new 'fast' fails the first clause but passes the second. Matching pending rows
                // get the new queue name unless their failure flag is set, and a null failure
                // counts as not failed.
                createTriggerQuery += @"--changed queueName" + Environment.NewLine + @"set @n = 0;" + Environment.NewLine +
                    @"select @n = count(*)" + Environment.NewLine +
                    @"    from" + Environment.NewLine +
                    @"    inserted i, deleted d" + Environment.NewLine + @"where" + Environment.NewLine +
                    @"(i.job_schedule_id = d.job_schedule_id) and" + Environment.NewLine +
                    @"(" + Environment.NewLine +
                    "\t(i.override_job_queue_name != d.override_job_queue_name) or" + Environment.NewLine +
                    "\t(d.override_job_queue_name is null and i.override_job_queue_name is not null) or" + Environment.NewLine +
                    "\t(i.override_job_queue_name is null and d.override_job_queue_name is not null)" + Environment.NewLine + @")" + Environment.NewLine +
                    @"if @n > 0" + Environment.NewLine +
                    @"update job_pending set queue_name = i.override_job_queue_name" + Environment.NewLine +
                    @"from" + Environment.NewLine +
                    @"    job_pending ," + Environment.NewLine +
                    @"    inserted i, deleted d" + Environment.NewLine +
                    @"where" + Environment.NewLine +
                    @"(job_pending.failure is null or job_pending.failure = 0) and " + Environment.NewLine +
                    @"(i.job_schedule_id = d.job_schedule_id) and" + Environment.NewLine +
                    @"i.job_schedule_id = job_pending.job_id and" + Environment.NewLine +
                    @"(" + Environment.NewLine +
                    "\t(i.override_job_queue_name != d.override_job_queue_name) or" + Environment.NewLine +
                    "\t(d.override_job_queue_name is null and i.override_job_queue_name is not null) or" + Environment.NewLine +
                    "\t(i.override_job_queue_name is null and d.override_job_queue_name is not null)" + Environment.NewLine + @")" + Environment.NewLine;

                // The same null-aware test is applied to run_when, and pending rows not marked
                // failed get scheduled_start set to the new run_when, which becomes null when
                // run_when is cleared. The closing newline ends the appended script.
                createTriggerQuery += @"--changed run_when" + Environment.NewLine + @"set @n = 0;" + Environment.NewLine +
                    @"select @n = count(*)" + Environment.NewLine +
                    @"    from" + Environment.NewLine +
                    @"    inserted i, deleted d" + Environment.NewLine + @"where" + Environment.NewLine +
                    @"(i.job_schedule_id = d.job_schedule_id) and" + Environment.NewLine +
                    @"(" + Environment.NewLine +
                    "\t(i.run_when != d.run_when) or" + Environment.NewLine +
                    "\t(d.run_when is null and i.run_when is not null) or" + Environment.NewLine +
                    "\t(i.run_when is null and d.run_when is not null)" + Environment.NewLine + @")" + Environment.NewLine +
                    @"if @n > 0" + Environment.NewLine +
                    @"update job_pending set scheduled_start = i.run_when" + Environment.NewLine +
                    @"from" + Environment.NewLine +
                    @"    inserted i, deleted d" + Environment.NewLine +
                    @"where" + Environment.NewLine +
                    @"i.job_schedule_id = job_id and" + Environment.NewLine +
                    @"(job_pending.failure is null or job_pending.failure = 0) and" + Environment.NewLine +
                    @"(i.job_schedule_id = d.job_schedule_id) and" + Environment.NewLine +
                    @"(" + Environment.NewLine +
                    "\t(i.run_when != d.run_when) or  " + Environment.NewLine +
                    "\t(d.run_when is null and i.run_when is not null) or " + Environment.NewLine +
                    "\t(i.run_when is null and d.run_when is not null)" + Environment.NewLine + @");" + Environment.NewLine;
            }
            return createTriggerQuery;
        }
        /// <inheritdoc/>
        public override string GetDeleteTrigger(Type t)
        {
            // The delete trigger needs only the table and key names, so the two-out overload is
            // used.
            PrepareTriggerParams(t, out string tableName, out string primaryKeyName);
            DynamicORM orm = new();
            orm.CheckType(typeof(JobScheduleLog), true);


            string deleteTriggerQuery = DynamicORM.DatabaseDriver.ScriptStorage.GetFolderEntityDeleteTrigger(tableName, primaryKeyName);
            if (DynamicORM.DatabaseDriver is PostgreSqlDatabase)
            {
                // The appended block defines del_pending_job_schedule_trig, run after each deleted
                // row, which removes that schedule's job_schedule_log, job_pending and
                // job_assigned rows by OLD.job_schedule_id.
                deleteTriggerQuery += PENDING_JOB_DELETE_TRIGGER_FOR_POSTGRES;
            }
            else
            {
                // The deleted pseudo-table holds every removed schedule, so each join-delete
                // clears dependent rows for all of them in one statement. The log table is matched
                // on job_schedule_id, while job_pending and job_assigned are matched on job_id.
                deleteTriggerQuery += "DELETE job_schedule_log FROM job_schedule_log, deleted WHERE job_schedule_log.job_schedule_id = deleted.job_schedule_id;" + Environment.NewLine;
                deleteTriggerQuery += "DELETE job_pending FROM job_pending, deleted WHERE job_pending.job_id = deleted.job_schedule_id;";
                deleteTriggerQuery += "DELETE job_assigned FROM job_assigned, deleted WHERE job_assigned.job_id = deleted.job_schedule_id;";
            }

            return deleteTriggerQuery;
        }

        //for postgreSql
        readonly string PENDING_JOB_INSERT_TRIGGER_FOR_POSTGRES = "DO $_$\r\n" +
            "                BEGIN\r\n" +
            "\t                IF EXISTS (\r\n" +
            "\t\t\t                SELECT FROM information_schema.tables \r\n" +
            "\t\t\t\t                WHERE  table_schema = 'public'\r\n" +
            "\t\t\t\t                AND    table_name   = 'pending_job'\r\n" +
            "\t\t                ) \r\n" +
            "\t                THEN\r\n" +
            "\t\t                CREATE TABLE \"pending_job\"();\r\n" +
            "\t\t                END IF; \r\n" +
            "\r\n" +
            "\t                CREATE OR REPLACE FUNCTION ins_pending_job_schedule_trig() returns trigger AS $$ \r\n" +
            "\t                BEGIN \r\n" +
            "                        IF (NEW.active = true AND NEW.run_when IS NOT NULL)\r\n" +
            "                        THEN\r\n" +
            "\t\t                INSERT INTO \"job_pending\"(id, job_id, scheduled_start, queue_name, failure) \r\n" +
            "\t\t                VALUES (UUID_GENERATE_V4(), NEW.job_schedule_id, NEW.run_when, NEW.override_job_queue_name, false);\r\n" +
            "                        END IF;\r\n" +
            "                        RETURN NULL;\r\n" +
            "\t                END; \r\n" +
            "\t                $$ LANGUAGE plpgsql;  \r\n" +
            "\r\n" +
            "\t                DROP TRIGGER IF EXISTS INSERT_pending_job ON \"job_schedule\";\r\n" +
            "\t                CREATE TRIGGER INSERT_pending_job AFTER INSERT ON \"job_schedule\"\r\n" +
            "\t\t                FOR EACH ROW \r\n" +
            "\t\t                EXECUTE PROCEDURE ins_pending_job_schedule_trig();\r\n" +
            "                END; \r\n" +
            "                $_$;";
        /// <summary>
        /// In this function's IF tests, active is compared with = true and = false, so a null
        /// active on either side meets neither the removal nor the insertion test. The failure
        /// &lt;&gt; true filter leaves rows whose failure is true or null unchanged, and IS
        /// DISTINCT FROM treats a change to or from null as a change.
        /// </summary>
        string PENDING_JOB_UPDATE_TRIGGER_FOR_POSTGRES = "DO $_$\r\n" +
            "\t                BEGIN\r\n" +
            "\r\n" +
            "\t\t                CREATE OR REPLACE FUNCTION upd_pending_job_schedule_trig() \r\n" +
            "\t\t                returns trigger\r\n" +
            "\t\t                AS $$\r\n" +
            "\r\n" +
            "\t\t                BEGIN \r\n" +
            "\t\t\t                --- IF the job WAS active and is now not active, so check old and new there.\r\n" +
            "\t\t\t                -- delete it from the pending table.\r\n" +
            "\t\t\t                IF (NEW.active = false AND OLD.active = true)\r\n" +
            "\t\t\t                THEN\r\n" +
            "\t\t\t\t                DELETE FROM job_pending WHERE job_id = NEW.job_schedule_id;\r\n" +
            "\t\t\t                END IF;\r\n" +
            "\r\n" +
            "\t\t                -- when job WAS inactive and NOW it is suddenly active\r\n" +
            "\t\t\t                IF (NEW.active = true AND OLD.active = false AND NEW.run_when IS NOT NULL\r\n" +
            "\t\t\t                    AND NOT EXISTS (SELECT 1 FROM job_pending WHERE job_pending.job_id = NEW.job_schedule_id))\r\n" +
            "\t\t\t                THEN\r\n" +
            "\t\t\t\t                INSERT INTO job_pending\r\n" +
            "\t\t\t\t\t                (id, job_id, scheduled_start, queue_name, failure)\r\n" +
            "\t\t\t\t                VALUES (UUID_GENERATE_V4(), NEW.job_schedule_id, NEW.run_when, NEW.override_job_queue_name, false);\r\n" +
            "\t\t\t                END IF;\r\n" +
            "\t\t\t                -- update queue_name\r\n" +
            "\t\t\t                IF (NEW.override_job_queue_name IS DISTINCT FROM OLD.override_job_queue_name)\r\n" +
            "\t\t\t                THEN\r\n" +
            "\t\t\t\t                UPDATE job_pending SET queue_name = NEW.override_job_queue_name WHERE (\r\n" +
            "\t\t\t\t\t                job_pending.failure <> true AND job_pending.job_id = NEW.job_schedule_id\r\n" +
            "\t\t\t\t                );\r\n" +
            "\t\t\t                END IF;\r\n" +
            "\t\t\t                -- Update run_when\r\n" +
            "\t\t\t                IF (NEW.run_when IS DISTINCT FROM OLD.run_when)\r\n" +
            "\t\t\t                THEN\r\n" +
            "\t\t\t\t                UPDATE job_pending SET scheduled_start = NEW.run_when WHERE (\r\n" +
            "\t\t\t\t\t                job_pending.failure <> true AND job_pending.job_id = NEW.job_schedule_id\r\n" +
            "\t\t\t\t                );\r\n" +
            "\t\t\t                END IF;\r\n" +
            "\t\t\t                RETURN NULL;\r\n" +
            "\t\t                END;\r\n" +
            "\t\t                $$ LANGUAGE plpgsql;\t\t\r\n" +
            "\r\n" +
            "\t\t                DROP TRIGGER IF EXISTS UPD_pending_job ON \"job_schedule\";\r\n" +
            "\t\t\t\t                CREATE TRIGGER UPD_pending_job AFTER UPDATE ON \"job_schedule\"\r\n" +
            "\t\t\t\t                FOR EACH ROW\r\n" +
            "\t\t\t\t\t                EXECUTE PROCEDURE upd_pending_job_schedule_trig();\r\n" +
            "\t\t\t\t\t                \r\n" +
            "\t                END\r\n" +
            "\t                $_$;";

        /// <summary>
        /// CREATE OR REPLACE FUNCTION together with DROP TRIGGER IF EXISTS before CREATE TRIGGER
        /// lets this script run again on a database where it was already applied, replacing the
        /// earlier function and trigger rather than failing.
        /// </summary>
        string PENDING_JOB_DELETE_TRIGGER_FOR_POSTGRES = "DO $_$\r\n" +
            "                    BEGIN\r\n" +
            "\t                    CREATE OR REPLACE FUNCTION del_pending_job_schedule_trig() \r\n" +
            "\t                    returns trigger \r\n" +
            "\t                    AS $$ \r\n" +
            "\t                    BEGIN \r\n" +
            "\t\t                    DELETE FROM job_schedule_log WHERE job_schedule_log.job_schedule_id = OLD.job_schedule_id;\r\n" +
            "\t\t                    DELETE FROM job_pending WHERE job_pending.job_id = OLD.job_schedule_id;\r\n" +
            "\t\t                    DELETE FROM job_assigned WHERE job_assigned.job_id = OLD.job_schedule_id;\r\n" +
            "\t\t                    RETURN NULL;\r\n" +
            "\t                    END; \r\n" +
            "\t                    $$ LANGUAGE plpgsql;\r\n" +
            "\t                    \r\n" +
            "\t                    DROP TRIGGER IF EXISTS DEL_pending_job ON \"job_schedule\";\r\n" +
            "\t                    CREATE TRIGGER DEL_pending_job AFTER DELETE ON \"job_schedule\"\r\n" +
            "\t\t                    FOR EACH ROW \r\n" +
            "\t\t\t                    EXECUTE PROCEDURE del_pending_job_schedule_trig();\r\n" +
            "                    END;\r\n" +
            "                    $_$;";
    }
}
