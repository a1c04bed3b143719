-- Core module script for PostgreSQL, named after CleanOldIntegrationActivities.SqlScriptName
-- (before it runs the ORM makes the integration_activity table). CleanOldIntegrationActivities
-- removes the integration activities whose clear_on_date has passed by clear_before (now when
-- null) and that wait for no retry (next_retry_time null or passed); returns how many it removed.
-- Nothing calls it yet.
CREATE OR REPLACE FUNCTION "CleanOldIntegrationActivities"(clear_before timestamp DEFAULT NULL)
RETURNS integer LANGUAGE plpgsql AS $$
DECLARE
    removed integer;
BEGIN
    DELETE FROM integration_activity a
    WHERE a.clear_on_date IS NOT NULL AND a.clear_on_date <= COALESCE(clear_before, LOCALTIMESTAMP)
      AND (a.next_retry_time IS NULL OR a.next_retry_time <= COALESCE(clear_before, LOCALTIMESTAMP));
    GET DIAGNOSTICS removed = ROW_COUNT;
    RETURN removed;
END $$
