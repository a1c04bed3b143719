-- Core module script for PostgreSQL, named after StoredWorkflowsView.SqlScriptName (before it runs
-- the ORM makes the tables of FlowStateStorageData and FlowDataDeltaStorage). It holds
-- vwStoredWorkflows (StoredFlowsDataSource, which reads the columns named after the properties of
-- StoredFlows): one row for each stored flow that has not completed and is not deleted, with its
-- primary and current flow, step and tracking ids and names, creation and last change, and
-- size_data_storage, the bytes of its stored state and of its stored deltas. A view over a
-- function, so later changes of the tables' columns cannot be blocked by it.
CREATE OR REPLACE FUNCTION "StoredWorkflowRows"()
RETURNS TABLE (primary_flow_tracking_id varchar, primary_flow_name varchar, primary_flow_id varchar,
    current_flow_tracking_id varchar, current_flow_name varchar, current_flow_id varchar,
    current_step_tracking_id varchar, current_step_name varchar, current_step_id varchar,
    created_date timestamp, created_by_user_id varchar, last_modified_date timestamp, last_modified_user_id varchar,
    size_data_storage bigint)
LANGUAGE plpgsql STABLE AS $$
#variable_conflict use_column
BEGIN
    RETURN QUERY
    SELECT s.flow_tracking_id::varchar, s.primary_flow_name::varchar, s.primary_flow_id::varchar,
        s.current_tracking_id::varchar, s.current_flow_name::varchar, s.current_flow_id::varchar,
        s.current_step_tracking_id::varchar, s.current_step_name::varchar, s.current_step_id::varchar,
        s.created_on_date::timestamp, s.created_by::varchar, s.last_update_date::timestamp, s.last_update_by::varchar,
        (COALESCE(octet_length(s.flow_data_storage), 0)
         + COALESCE((SELECT sum(COALESCE(d.data_size, octet_length(d.delta_data), 0)) FROM flow_data_delta_storage d
                     WHERE d.primary_flow_tracking_id = s.flow_tracking_id), 0))::bigint
    FROM flow_state_storage_data s
    WHERE NOT COALESCE(s.completed, false) AND NOT COALESCE(s.deleted, false)
    ORDER BY s.last_update_date DESC NULLS LAST;
END $$
GO
CREATE OR REPLACE VIEW "vwStoredWorkflows" AS SELECT * FROM "StoredWorkflowRows"()
