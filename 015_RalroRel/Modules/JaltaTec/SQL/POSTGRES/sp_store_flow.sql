-- Core module script for PostgreSQL, named after StoreFlowStoredProcedure.SqlScriptName (before it
-- runs the ORM makes the flow_state_storage_data table). StoreFlow: stores the state of a running
-- flow (flow_tracking_id) with the generation it was built from: the row is written when there is
-- none or when its store_generation is below store_generation, so an older state never overwrites
-- a newer one; created_on_date / created_by are set on the first store only. Returns true when the
-- row was written. Nothing calls it yet; FlowStateStorageData is stored through the ORM.
CREATE OR REPLACE FUNCTION "StoreFlow"(flow_tracking_id varchar, flow_data_storage bytea, store_generation integer,
    primary_flow_id varchar, primary_flow_name varchar, current_flow_id varchar, current_flow_name varchar,
    current_step_id varchar, current_step_name varchar, current_tracking_id varchar, current_step_tracking_id varchar,
    percent_complete integer, last_active_server varchar, entity_folder_id varchar, updated_by varchar)
RETURNS boolean LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
    written integer;
BEGIN
    INSERT INTO flow_state_storage_data AS s (flow_tracking_id, flow_data_storage, store_generation, primary_flow_id,
        primary_flow_name, current_flow_id, current_flow_name, current_step_id, current_step_name, current_tracking_id,
        current_step_tracking_id, percent_complete, last_active_server, last_active_date_time, entity_folder_id,
        start_date, last_update_date, last_update_by, created_on_date, created_by)
    VALUES ("StoreFlow".flow_tracking_id, "StoreFlow".flow_data_storage, "StoreFlow".store_generation,
        "StoreFlow".primary_flow_id, "StoreFlow".primary_flow_name, "StoreFlow".current_flow_id,
        "StoreFlow".current_flow_name, "StoreFlow".current_step_id, "StoreFlow".current_step_name,
        "StoreFlow".current_tracking_id, "StoreFlow".current_step_tracking_id, COALESCE("StoreFlow".percent_complete, 0),
        "StoreFlow".last_active_server, LOCALTIMESTAMP, "StoreFlow".entity_folder_id,
        LOCALTIMESTAMP, LOCALTIMESTAMP, "StoreFlow".updated_by, LOCALTIMESTAMP, "StoreFlow".updated_by)
    ON CONFLICT (flow_tracking_id) DO UPDATE SET
        flow_data_storage = EXCLUDED.flow_data_storage, store_generation = EXCLUDED.store_generation,
        primary_flow_id = EXCLUDED.primary_flow_id, primary_flow_name = EXCLUDED.primary_flow_name,
        current_flow_id = EXCLUDED.current_flow_id, current_flow_name = EXCLUDED.current_flow_name,
        current_step_id = EXCLUDED.current_step_id, current_step_name = EXCLUDED.current_step_name,
        current_tracking_id = EXCLUDED.current_tracking_id, current_step_tracking_id = EXCLUDED.current_step_tracking_id,
        percent_complete = EXCLUDED.percent_complete, last_active_server = EXCLUDED.last_active_server,
        last_active_date_time = EXCLUDED.last_active_date_time, entity_folder_id = EXCLUDED.entity_folder_id,
        last_update_date = EXCLUDED.last_update_date, last_update_by = EXCLUDED.last_update_by
    WHERE COALESCE(s.store_generation, 0) < EXCLUDED.store_generation;
    GET DIAGNOSTICS written = ROW_COUNT;
    RETURN written > 0;
END $$
