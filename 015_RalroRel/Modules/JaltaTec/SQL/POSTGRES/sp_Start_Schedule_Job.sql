-- Core module script for PostgreSQL, named after StartScheduledJobProcedure.SqlScriptName (before
-- it runs the ORM makes the job_schedule and job_schedule_log tables). StartScheduledJob: one
-- server takes a waiting run of the job schedule log (id): its when_started, machine_name and
-- machine_ip are set, and its job schedule gets last_run_date and last_run_on_server, only when
-- the run has not started yet, so of servers calling it at once only one gets true. Nothing calls
-- it yet; ScheduledJobWorker marks its runs through the ORM.
-- The job schedule triggers (ORMJobScheduleTriggerAttribute) give pending runs ids with
-- uuid_generate_v4, of the uuid-ossp extension.
CREATE EXTENSION IF NOT EXISTS "uuid-ossp"
GO
CREATE OR REPLACE FUNCTION "StartScheduledJob"(id varchar, machine_name varchar, machine_ip varchar)
RETURNS boolean LANGUAGE plpgsql AS $$
DECLARE
    started_job varchar;
    started_at timestamp := LOCALTIMESTAMP;
BEGIN
    UPDATE job_schedule_log l
    SET when_started = started_at, machine_name = "StartScheduledJob".machine_name, machine_ip = "StartScheduledJob".machine_ip
    WHERE l.id = "StartScheduledJob".id AND l.when_started IS NULL AND NOT COALESCE(l.deleted, false)
    RETURNING l.job_schedule_id INTO started_job;
    IF NOT FOUND THEN
        RETURN false;
    END IF;
    UPDATE job_schedule s
    SET last_run_date = started_at, last_run_on_server = "StartScheduledJob".machine_name
    WHERE s.job_schedule_id = started_job;
    RETURN true;
END $$
