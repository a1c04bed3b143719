-- Core module script for PostgreSQL, named after ElementPermissionsView.SqlScriptName: before it
-- runs the ORM makes the tables of ElementRegistration, Folder and AccountFolderAccessRight, which
-- is why the other scripts of this folder run after it (Dependencies.xml). It holds
-- vwElementPermissions (ElementRegistrationPermissionsDataSource): for each element registration,
-- the rights that each account and group holds on the security folder of its folder, with the
-- registration's kind flags. A view over a function, so later changes of the tables' columns
-- cannot be blocked by it.
CREATE OR REPLACE FUNCTION "ElementPermissionRows"()
RETURNS TABLE (
    component_registration_id varchar, element_registration_name varchar, folder_name varchar,
    permissions_for varchar, can_add boolean, can_administrate boolean, can_delete boolean,
    can_edit boolean, can_open boolean, can_see_archived boolean, can_see_hidden boolean,
    can_use boolean, can_view boolean, can_view_browse_page boolean, is_agent_flow boolean,
    is_agent_flow_element boolean, is_agent_flow_element_factory boolean, is_archive boolean,
    is_async boolean, is_end_form boolean, is_end_form_element boolean, is_flow boolean,
    is_flow_element boolean, is_flow_element_factory boolean, is_folder_aware_report boolean,
    is_form boolean, is_form_background boolean, is_form_background_element boolean,
    is_form_background_factory boolean, is_form_element boolean, is_form_element_factory boolean,
    is_input_data boolean, is_invalid boolean, is_locked boolean, is_page boolean,
    is_page_element boolean, is_page_element_factory boolean,
    is_print_page_template_element boolean, is_report boolean, is_report_element boolean,
    is_report_filter_factory boolean, is_rule boolean, is_rule_step boolean, is_sync boolean,
    is_template boolean, is_text_merge boolean, is_truth_table boolean)
LANGUAGE plpgsql STABLE AS $$
#variable_conflict use_column
BEGIN
    RETURN QUERY
    WITH er AS (
        SELECT e.component_registration_id, e.entity_name, f.entity_name AS folder_name,
               COALESCE(NULLIF(f.security_folder_id, ''), f.folder_id) AS security_folder_id, to_jsonb(e) AS v
        FROM element_registration e
        JOIN entity_folder f ON f.folder_id = e.entity_folder_id
        WHERE NOT e.deleted
    )
    SELECT er.component_registration_id, er.entity_name, er.folder_name, a.account_id,
        a.can_add, a.can_administrate, a.can_delete, a.can_edit, a.can_open, a.can_see_archived,
        a.can_see_hidden, a.can_use, a.can_view, a.can_view_browse_page,
        (er.v ->> 'is_agent_flow')::boolean, (er.v ->> 'is_agent_flow_element')::boolean,
        (er.v ->> 'is_agent_flow_element_factory')::boolean, (er.v ->> 'is_archive')::boolean,
        (er.v ->> 'is_async')::boolean, (er.v ->> 'is_end_form')::boolean,
        (er.v ->> 'is_end_form_element')::boolean, (er.v ->> 'is_flow')::boolean,
        (er.v ->> 'is_flow_element')::boolean, (er.v ->> 'is_flow_element_factory')::boolean,
        (er.v ->> 'is_folder_aware_report')::boolean, (er.v ->> 'is_form')::boolean,
        (er.v ->> 'is_form_background')::boolean, (er.v ->> 'is_form_background_element')::boolean,
        (er.v ->> 'is_form_background_factory')::boolean, (er.v ->> 'is_form_element')::boolean,
        (er.v ->> 'is_form_element_factory')::boolean, (er.v ->> 'is_input_data')::boolean,
        (er.v ->> 'is_invalid')::boolean, (er.v ->> 'is_locked')::boolean,
        (er.v ->> 'is_page')::boolean, (er.v ->> 'is_page_element')::boolean,
        (er.v ->> 'is_page_element_factory')::boolean,
        (er.v ->> 'is_print_page_template_element')::boolean, (er.v ->> 'is_report')::boolean,
        (er.v ->> 'is_report_element')::boolean, (er.v ->> 'is_report_filter_factory')::boolean,
        (er.v ->> 'is_rule')::boolean, (er.v ->> 'is_rule_step')::boolean,
        (er.v ->> 'is_sync')::boolean, (er.v ->> 'is_template')::boolean,
        (er.v ->> 'is_text_merge')::boolean, (er.v ->> 'is_truth_table')::boolean
    FROM er JOIN account_folder_access_right a ON a.entity_folder_id = er.security_folder_id AND NOT a.deleted
    UNION ALL
    SELECT er.component_registration_id, er.entity_name, er.folder_name, g.group_id,
        g.can_add, g.can_administrate, g.can_delete, g.can_edit, g.can_open, g.can_see_archived,
        g.can_see_hidden, g.can_use, g.can_view, g.can_view_browse_page,
        (er.v ->> 'is_agent_flow')::boolean, (er.v ->> 'is_agent_flow_element')::boolean,
        (er.v ->> 'is_agent_flow_element_factory')::boolean, (er.v ->> 'is_archive')::boolean,
        (er.v ->> 'is_async')::boolean, (er.v ->> 'is_end_form')::boolean,
        (er.v ->> 'is_end_form_element')::boolean, (er.v ->> 'is_flow')::boolean,
        (er.v ->> 'is_flow_element')::boolean, (er.v ->> 'is_flow_element_factory')::boolean,
        (er.v ->> 'is_folder_aware_report')::boolean, (er.v ->> 'is_form')::boolean,
        (er.v ->> 'is_form_background')::boolean, (er.v ->> 'is_form_background_element')::boolean,
        (er.v ->> 'is_form_background_factory')::boolean, (er.v ->> 'is_form_element')::boolean,
        (er.v ->> 'is_form_element_factory')::boolean, (er.v ->> 'is_input_data')::boolean,
        (er.v ->> 'is_invalid')::boolean, (er.v ->> 'is_locked')::boolean,
        (er.v ->> 'is_page')::boolean, (er.v ->> 'is_page_element')::boolean,
        (er.v ->> 'is_page_element_factory')::boolean,
        (er.v ->> 'is_print_page_template_element')::boolean, (er.v ->> 'is_report')::boolean,
        (er.v ->> 'is_report_element')::boolean, (er.v ->> 'is_report_filter_factory')::boolean,
        (er.v ->> 'is_rule')::boolean, (er.v ->> 'is_rule_step')::boolean,
        (er.v ->> 'is_sync')::boolean, (er.v ->> 'is_template')::boolean,
        (er.v ->> 'is_text_merge')::boolean, (er.v ->> 'is_truth_table')::boolean
    FROM er JOIN group_folder_access_right g ON g.entity_folder_id = er.security_folder_id AND NOT g.deleted;
END $$
GO
CREATE OR REPLACE VIEW "vwElementPermissions" AS SELECT * FROM "ElementPermissionRows"()
