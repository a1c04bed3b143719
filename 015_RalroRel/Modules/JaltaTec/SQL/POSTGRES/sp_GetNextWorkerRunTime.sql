-- Core module script for PostgreSQL, named after GetNextWorkerRunTimeProcedure.SqlScriptName
-- (before it runs the ORM makes the job_schedule and job_schedule_log tables).
-- GetNextWorkerRunTime: when the job worker has to run next, the earliest of the run_when of the
-- active, not deleted job schedules and of the scheduled_start of the runs in the job schedule
-- log that have not started (null when there is none). Nothing calls it yet; the job loader reads
-- the schedules through the ORM.
CREATE OR REPLACE FUNCTION "GetNextWorkerRunTime"()
RETURNS timestamp LANGUAGE plpgsql STABLE AS $$
BEGIN
    RETURN (SELECT min(t.next_time) FROM (
        SELECT min(s.run_when)::timestamp AS next_time FROM job_schedule s
        WHERE s.run_when IS NOT NULL AND COALESCE(s.active, true) AND NOT COALESCE(s.deleted, false)
        UNION ALL
        SELECT min(l.scheduled_start)::timestamp FROM job_schedule_log l
        WHERE l.when_started IS NULL AND l.when_completed IS NULL AND NOT COALESCE(l.deleted, false)
    ) t);
END $$
