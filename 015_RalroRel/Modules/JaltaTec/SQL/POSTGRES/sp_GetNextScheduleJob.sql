-- Core module script for PostgreSQL, named after GetNextScheduledJobProcedure.SqlScriptName (before
-- it runs the ORM makes the job_schedule_log table). GetNextScheduledJob: the next run waiting in
-- the job schedule log, that is the log row of the earliest scheduled_start that has not started
-- (when_started null), is not deleted and is due by due_by (now when null), on the queue
-- queue_name (every queue when null). Nothing calls it yet; the job workers read the log through
-- the ORM.
CREATE OR REPLACE FUNCTION "GetNextScheduledJob"(queue_name varchar DEFAULT NULL, due_by timestamp DEFAULT NULL)
RETURNS TABLE (id varchar, job_schedule_id varchar, job_name varchar, scheduled_start timestamp, job_queue_name varchar,
    failure boolean)
LANGUAGE plpgsql STABLE AS $$
#variable_conflict use_column
BEGIN
    RETURN QUERY
    SELECT l.id::varchar, l.job_schedule_id::varchar, l.job_name::varchar, l.scheduled_start::timestamp,
        l.queue_name::varchar, COALESCE(l.failure, false)
    FROM job_schedule_log l
    WHERE l.when_started IS NULL AND l.when_completed IS NULL AND NOT COALESCE(l.deleted, false)
      AND l.scheduled_start <= COALESCE(due_by, LOCALTIMESTAMP)
      AND ("GetNextScheduledJob".queue_name IS NULL OR l.queue_name = "GetNextScheduledJob".queue_name)
    ORDER BY l.scheduled_start, l.id
    LIMIT 1;
END $$
