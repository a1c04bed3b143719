-- Core module script for PostgreSQL. Assignments: entity_assignment rows reach accounts through
-- assigned_to_account, assigned_to_group (members of the group and of the groups publishing to it,
-- group_link_xref) and assigned_to_role (the accounts and groups of the assignment role:
-- assignment_role_account_join / assignment_role_group_join), less the accounts excluded through
-- assign_to_account_exclude / assign_to_group_exclude (the same cross reference as
-- Assignment.GetSQLAssignmentXrefForAssignment). Roles are also turned into calculated
-- assigned_to_account / assigned_to_group rows (is_calculated) by BuildAssignmentsForRole.
-- The functions that return whole rows of entity_assignment, entity_account or
-- flow_tracking_folder_data list the table's columns as the ORM makes them (RETURNS TABLE), so they
-- can be made before the ORM makes the tables (this script runs before it on a new database);
-- columns the ORM adds later are not returned.
CREATE OR REPLACE FUNCTION "AssignmentAccountXref"(ass_id varchar)
RETURNS TABLE (assignment_id varchar, account_id varchar) LANGUAGE plpgsql STABLE AS $$
#variable_conflict use_column
BEGIN
    RETURN QUERY
    (SELECT a.assignment_id, a.account_id FROM assigned_to_account a
     WHERE a.assignment_id = ass_id AND NOT COALESCE(a.deleted, false)
     UNION
     SELECT g.assignment_id, gj.account_id FROM assigned_to_group g
     JOIN group_link_xref gl ON gl.target_group_id = g.group_id
     JOIN account_group_join gj ON gj.group_id = gl.publishing_group_id
     WHERE g.assignment_id = ass_id AND NOT COALESCE(g.deleted, false)
     UNION
     SELECT g.assignment_id, gj.account_id FROM assigned_to_group g
     JOIN account_group_join gj ON gj.group_id = g.group_id
     WHERE g.assignment_id = ass_id AND NOT COALESCE(g.deleted, false)
     UNION
     SELECT r.assignment_id, arc.account_id FROM assigned_to_role r
     JOIN assignment_role_account_join arc ON arc.assignment_role_id = r.assigned_to_role
     WHERE r.assignment_id = ass_id AND NOT COALESCE(r.deleted, false)
     UNION
     SELECT r.assignment_id, gj.account_id FROM assigned_to_role r
     JOIN assignment_role_group_join argj ON argj.assignment_role_id = r.assigned_to_role
     JOIN group_link_xref gl ON gl.target_group_id = argj.group_id
     JOIN account_group_join gj ON gj.group_id = gl.publishing_group_id
     WHERE r.assignment_id = ass_id AND NOT COALESCE(r.deleted, false))
    EXCEPT
    SELECT x.assignment_id, x.account_id FROM "ExcludedAccountXref"(ass_id, NULL) x;
END $$
GO
-- The (assignment, account) pairs taken out by the exclusions, for one assignment or one account.
CREATE OR REPLACE FUNCTION "ExcludedAccountXref"(ass_id varchar, acc_id varchar)
RETURNS TABLE (assignment_id varchar, account_id varchar) LANGUAGE plpgsql STABLE AS $$
#variable_conflict use_column
BEGIN
    RETURN QUERY
    SELECT e.assignment_id, e.account_id FROM assign_to_account_exclude e
    WHERE (ass_id IS NULL OR e.assignment_id = ass_id) AND (acc_id IS NULL OR e.account_id = acc_id)
    UNION
    SELECT e.assignment_id, gj.account_id FROM assign_to_group_exclude e
    JOIN account_group_join gj ON gj.group_id = e.group_id
    WHERE (ass_id IS NULL OR e.assignment_id = ass_id) AND (acc_id IS NULL OR gj.account_id = acc_id)
    UNION
    SELECT e.assignment_id, gj.account_id FROM assign_to_group_exclude e
    JOIN group_link_xref gl ON gl.target_group_id = e.group_id
    JOIN account_group_join gj ON gj.group_id = gl.publishing_group_id
    WHERE (ass_id IS NULL OR e.assignment_id = ass_id) AND (acc_id IS NULL OR gj.account_id = acc_id);
END $$
GO
-- The assignments that reach an account, less the ones it is excluded from.
CREATE OR REPLACE FUNCTION "AccountAssignmentIds"(acc_id varchar)
RETURNS TABLE (assignment_id varchar) LANGUAGE plpgsql STABLE AS $$
#variable_conflict use_column
BEGIN
    RETURN QUERY
    SELECT a.assignment_id FROM assigned_to_account a
    WHERE a.account_id = acc_id AND NOT COALESCE(a.deleted, false)
    UNION
    SELECT g.assignment_id FROM assigned_to_group g
    WHERE NOT COALESCE(g.deleted, false) AND g.group_id IN (SELECT ag.group_id FROM "AccountGroupIds"(acc_id) ag)
    UNION
    SELECT r.assignment_id FROM assigned_to_role r
    JOIN assignment_role_account_join arc ON arc.assignment_role_id = r.assigned_to_role
    WHERE arc.account_id = acc_id AND NOT COALESCE(r.deleted, false)
    UNION
    SELECT r.assignment_id FROM assigned_to_role r
    JOIN assignment_role_group_join argj ON argj.assignment_role_id = r.assigned_to_role
    WHERE NOT COALESCE(r.deleted, false) AND argj.group_id IN (SELECT ag.group_id FROM "AccountGroupIds"(acc_id) ag)
    EXCEPT
    SELECT x.assignment_id FROM "ExcludedAccountXref"(NULL, acc_id) x;
END $$
GO
-- The number of current, not completed assignments of an account (AssignmentService reads the
-- first cell).
CREATE OR REPLACE FUNCTION "GetCurrentAssignmentCountForAccount"(account_id varchar)
RETURNS integer LANGUAGE plpgsql STABLE AS $$
BEGIN
    RETURN (SELECT count(*)::integer FROM entity_assignment a
            WHERE a.assignment_id IN (SELECT x.assignment_id FROM "AccountAssignmentIds"("GetCurrentAssignmentCountForAccount".account_id) x)
              AND a.is_current AND NOT a.completed AND NOT a.deleted);
END $$
GO
-- True when the account is excluded from the assignment, itself or through a group.
CREATE OR REPLACE FUNCTION "IsAccountExcludedForAssignment"(ass_id varchar, account_id varchar)
RETURNS boolean LANGUAGE plpgsql STABLE AS $$
BEGIN
    RETURN EXISTS (SELECT 1 FROM "ExcludedAccountXref"(ass_id, "IsAccountExcludedForAssignment".account_id));
END $$
GO
-- The assignment roles that apply to an assignment role reference in a folder: the roles of that
-- role type (or that very role) in the folder, else in the nearest folder above it that has one.
CREATE OR REPLACE FUNCTION "AssignmentRolesForFolder"(folder_id_to_find varchar, role_ref varchar)
RETURNS TABLE (assignment_role_id varchar) LANGUAGE plpgsql STABLE AS $$
#variable_conflict use_column
DECLARE
    current_id varchar := folder_id_to_find;
    steps integer := 0;
BEGIN
    IF EXISTS (SELECT 1 FROM assignment_role ar WHERE ar.assignment_role_id = role_ref AND NOT ar.deleted) THEN
        RETURN QUERY SELECT role_ref;
        RETURN;
    END IF;
    WHILE current_id IS NOT NULL AND steps < 1000 LOOP
        IF EXISTS (SELECT 1 FROM assignment_role ar WHERE ar.entity_folder_id = current_id AND ar.role_type_id = role_ref AND NOT ar.deleted) THEN
            RETURN QUERY SELECT ar.assignment_role_id FROM assignment_role ar
                WHERE ar.entity_folder_id = current_id AND ar.role_type_id = role_ref AND NOT ar.deleted;
            RETURN;
        END IF;
        SELECT f.entity_folder_id INTO current_id FROM entity_folder f WHERE f.folder_id = current_id AND f.entity_folder_id <> f.folder_id;
        IF NOT FOUND THEN
            current_id := NULL;
        END IF;
        steps := steps + 1;
    END LOOP;
END $$
GO
-- Makes again the calculated assigned_to_account / assigned_to_group rows of an assignment from
-- its assigned_to_role rows and the roles found from its folder (id).
CREATE OR REPLACE FUNCTION "BuildAssignmentsForRole"(id varchar, ass_id varchar)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    DELETE FROM assigned_to_account a WHERE a.assignment_id = ass_id AND a.is_calculated;
    DELETE FROM assigned_to_group g WHERE g.assignment_id = ass_id AND g.is_calculated;
    INSERT INTO assigned_to_account (assigned_to_id, assignment_id, account_id, is_calculated, deleted)
    SELECT gen_random_uuid()::varchar, ass_id, j.account_id, true, false
    FROM (SELECT DISTINCT arc.account_id
          FROM assigned_to_role r
          CROSS JOIN LATERAL "AssignmentRolesForFolder"(COALESCE("BuildAssignmentsForRole".id,
                (SELECT a.entity_folder_id FROM entity_assignment a WHERE a.assignment_id = ass_id)), r.assigned_to_role) ar
          JOIN assignment_role_account_join arc ON arc.assignment_role_id = ar.assignment_role_id
          WHERE r.assignment_id = ass_id AND NOT COALESCE(r.deleted, false)) j
    WHERE NOT EXISTS (SELECT 1 FROM assigned_to_account x WHERE x.assignment_id = ass_id AND x.account_id = j.account_id AND NOT COALESCE(x.deleted, false));
    INSERT INTO assigned_to_group (assigned_to_id, assignment_id, group_id, is_calculated, deleted)
    SELECT gen_random_uuid()::varchar, ass_id, j.group_id, true, false
    FROM (SELECT DISTINCT argj.group_id
          FROM assigned_to_role r
          CROSS JOIN LATERAL "AssignmentRolesForFolder"(COALESCE("BuildAssignmentsForRole".id,
                (SELECT a.entity_folder_id FROM entity_assignment a WHERE a.assignment_id = ass_id)), r.assigned_to_role) ar
          JOIN assignment_role_group_join argj ON argj.assignment_role_id = ar.assignment_role_id
          WHERE r.assignment_id = ass_id AND NOT COALESCE(r.deleted, false)) j
    WHERE NOT EXISTS (SELECT 1 FROM assigned_to_group x WHERE x.assignment_id = ass_id AND x.group_id = j.group_id AND NOT COALESCE(x.deleted, false));
END $$
GO
-- After the role of a role type changed in a folder: the open assignments of that folder and of
-- the folders below it that are given to the role type are built again.
CREATE OR REPLACE FUNCTION "RebuildAssignmentsForRole"(id varchar, role_id varchar)
RETURNS void LANGUAGE plpgsql AS $$
DECLARE
    a_row record;
BEGIN
    FOR a_row IN
        SELECT DISTINCT a.assignment_id, a.entity_folder_id FROM entity_assignment a
        JOIN assigned_to_role r ON r.assignment_id = a.assignment_id AND NOT COALESCE(r.deleted, false)
        WHERE NOT a.completed AND NOT a.deleted
          AND (r.assigned_to_role = role_id OR r.assigned_to_role IN (SELECT ar.assignment_role_id FROM assignment_role ar WHERE ar.role_type_id = role_id))
          AND (a.entity_folder_id = "RebuildAssignmentsForRole".id
               OR a.entity_folder_id IN (SELECT x.child_folder_id FROM folder_parent_xref x WHERE x.folder_id = "RebuildAssignmentsForRole".id))
    LOOP
        PERFORM "BuildAssignmentsForRole"(a_row.entity_folder_id, a_row.assignment_id);
    END LOOP;
END $$
GO
-- The same for every open assignment given to the role type.
CREATE OR REPLACE FUNCTION "RebuildAllAssignmentsForRole"(role_id varchar)
RETURNS void LANGUAGE plpgsql AS $$
DECLARE
    a_row record;
BEGIN
    FOR a_row IN
        SELECT DISTINCT a.assignment_id, a.entity_folder_id FROM entity_assignment a
        JOIN assigned_to_role r ON r.assignment_id = a.assignment_id AND NOT COALESCE(r.deleted, false)
        WHERE NOT a.completed AND NOT a.deleted
          AND (r.assigned_to_role = role_id OR r.assigned_to_role IN (SELECT ar.assignment_role_id FROM assignment_role ar WHERE ar.role_type_id = role_id))
    LOOP
        PERFORM "BuildAssignmentsForRole"(a_row.entity_folder_id, a_row.assignment_id);
    END LOOP;
END $$
GO
-- An older version of this script made the next functions RETURNS SETOF the table; a function's
-- result type cannot be replaced, so they are dropped first.
DROP FUNCTION IF EXISTS "GetCurrentAssignmentsForAccount"(varchar, boolean, boolean, varchar, varchar, varchar)
GO
DROP FUNCTION IF EXISTS "GetExcludedAssignmentsForAccount"(varchar)
GO
DROP FUNCTION IF EXISTS "GetSQLAssignmentXrefForAssignment"(varchar)
GO
DROP FUNCTION IF EXISTS "SetUnsetIsAssigned"(varchar)
GO
-- The assignments of an account, filtered by the arguments that are not null: is_curr (current
-- ones), is_comp (false leaves completed ones out), assign_type, assign_state (the assignment's
-- state) and parent_folder (its folder). Rows of entity_assignment.
CREATE OR REPLACE FUNCTION "GetCurrentAssignmentsForAccount"(account_id varchar, is_curr boolean DEFAULT NULL,
    is_comp boolean DEFAULT NULL, assign_type varchar DEFAULT NULL, assign_state varchar DEFAULT NULL, parent_folder varchar DEFAULT NULL)
RETURNS TABLE (assignment_id varchar, handler bytea, escalation_handlers bytea, assignment_type varchar,
    start_date timestamp, warn_date timestamp, late_date timestamp, escalate_date timestamp, expiration_date timestamp,
    is_current boolean, completed boolean, completed_date_time timestamp, completed_by varchar, completed_result varchar,
    notes text, priority varchar, flow_id varchar, step_id varchar, flow_tracking_id varchar, step_tracking_id varchar,
    assignment_start_flow_id varchar, assignment_warn_flow_id varchar, assignment_late_flow_id varchar,
    assignment_escalte_flow_id varchar, do_not_send_default_notification boolean, notification_subject varchar,
    notification_message text, bring_up_on_login boolean, folder_state varchar, valid_only_in_folder_state varchar,
    view_instructions bytea, all_assignments text, interaction_started_date timestamp, next_check_time timestamp, hidden boolean,
    administrator_view_only boolean, entity_folder_id varchar, history_folder_id varchar, entity_name varchar,
    entity_description text, created_on_date timestamp, created_by varchar, modified_date timestamp, modified_by varchar,
    state varchar, archived boolean, archived_by varchar, archived_date timestamp, all_tags_data varchar,
    deleted boolean, deleted_by varchar, deleted_on timestamp, extension_id varchar, extension_id_type varchar)
LANGUAGE plpgsql STABLE AS $$
#variable_conflict use_column
BEGIN
    RETURN QUERY
    SELECT a.assignment_id, a.handler, a.escalation_handlers, a.assignment_type,
        a.start_date, a.warn_date, a.late_date, a.escalate_date, a.expiration_date,
        a.is_current, a.completed, a.completed_date_time, a.completed_by, a.completed_result,
        a.notes, a.priority, a.flow_id, a.step_id, a.flow_tracking_id, a.step_tracking_id,
        a.assignment_start_flow_id, a.assignment_warn_flow_id, a.assignment_late_flow_id,
        a.assignment_escalte_flow_id, a.do_not_send_default_notification, a.notification_subject,
        a.notification_message, a.bring_up_on_login, a.folder_state, a.valid_only_in_folder_state,
        a.view_instructions, a.all_assignments, a.interaction_started_date, a.next_check_time, a.hidden,
        a.administrator_view_only, a.entity_folder_id, a.history_folder_id, a.entity_name,
        a.entity_description, a.created_on_date, a.created_by, a.modified_date, a.modified_by,
        a.state, a.archived, a.archived_by, a.archived_date, a.all_tags_data,
        a.deleted, a.deleted_by, a.deleted_on, a.extension_id, a.extension_id_type
    FROM entity_assignment a
    WHERE a.assignment_id IN (SELECT x.assignment_id FROM "AccountAssignmentIds"("GetCurrentAssignmentsForAccount".account_id) x)
      AND NOT a.deleted
      AND (is_curr IS NULL OR a.is_current = is_curr)
      AND (is_comp IS NULL OR is_comp OR NOT a.completed)
      AND (assign_type IS NULL OR a.assignment_type = assign_type)
      AND (assign_state IS NULL OR a.state = assign_state)
      AND (parent_folder IS NULL OR a.entity_folder_id = parent_folder)
    ORDER BY a.start_date DESC NULLS LAST;
END $$
GO
-- The assignments the account is excluded from (rows of entity_assignment).
CREATE OR REPLACE FUNCTION "GetExcludedAssignmentsForAccount"(account_id varchar)
RETURNS TABLE (assignment_id varchar, handler bytea, escalation_handlers bytea, assignment_type varchar,
    start_date timestamp, warn_date timestamp, late_date timestamp, escalate_date timestamp, expiration_date timestamp,
    is_current boolean, completed boolean, completed_date_time timestamp, completed_by varchar, completed_result varchar,
    notes text, priority varchar, flow_id varchar, step_id varchar, flow_tracking_id varchar, step_tracking_id varchar,
    assignment_start_flow_id varchar, assignment_warn_flow_id varchar, assignment_late_flow_id varchar,
    assignment_escalte_flow_id varchar, do_not_send_default_notification boolean, notification_subject varchar,
    notification_message text, bring_up_on_login boolean, folder_state varchar, valid_only_in_folder_state varchar,
    view_instructions bytea, all_assignments text, interaction_started_date timestamp, next_check_time timestamp, hidden boolean,
    administrator_view_only boolean, entity_folder_id varchar, history_folder_id varchar, entity_name varchar,
    entity_description text, created_on_date timestamp, created_by varchar, modified_date timestamp, modified_by varchar,
    state varchar, archived boolean, archived_by varchar, archived_date timestamp, all_tags_data varchar,
    deleted boolean, deleted_by varchar, deleted_on timestamp, extension_id varchar, extension_id_type varchar)
LANGUAGE plpgsql STABLE AS $$
#variable_conflict use_column
BEGIN
    RETURN QUERY
    SELECT a.assignment_id, a.handler, a.escalation_handlers, a.assignment_type,
        a.start_date, a.warn_date, a.late_date, a.escalate_date, a.expiration_date,
        a.is_current, a.completed, a.completed_date_time, a.completed_by, a.completed_result,
        a.notes, a.priority, a.flow_id, a.step_id, a.flow_tracking_id, a.step_tracking_id,
        a.assignment_start_flow_id, a.assignment_warn_flow_id, a.assignment_late_flow_id,
        a.assignment_escalte_flow_id, a.do_not_send_default_notification, a.notification_subject,
        a.notification_message, a.bring_up_on_login, a.folder_state, a.valid_only_in_folder_state,
        a.view_instructions, a.all_assignments, a.interaction_started_date, a.next_check_time, a.hidden,
        a.administrator_view_only, a.entity_folder_id, a.history_folder_id, a.entity_name,
        a.entity_description, a.created_on_date, a.created_by, a.modified_date, a.modified_by,
        a.state, a.archived, a.archived_by, a.archived_date, a.all_tags_data,
        a.deleted, a.deleted_by, a.deleted_on, a.extension_id, a.extension_id_type
    FROM entity_assignment a
    WHERE a.assignment_id IN (SELECT x.assignment_id FROM "ExcludedAccountXref"(NULL, "GetExcludedAssignmentsForAccount".account_id) x)
      AND NOT a.deleted;
END $$
GO
-- The accounts an assignment reaches (AssignmentService.GetAccountsByAssignment), rows of
-- entity_account.
CREATE OR REPLACE FUNCTION "GetSQLAssignmentXrefForAssignment"(assignment_id varchar)
RETURNS TABLE (account_id varchar, password_hash bytea, email_address varchar, first_name varchar,
    middle_initial varchar, last_name varchar, job_title varchar, employee_id varchar, department varchar,
    company varchar, user_identifier varchar, identity_provider_id varchar, account_picture_id varchar,
    home_folder_id varchar, default_folder_id varchar, language_name varchar, user_culture varchar,
    timezone_name varchar, last_usn bigint, authentication_type varchar, user_type varchar, is_active boolean,
    is_confirmed boolean, never_expires boolean, show_hints boolean, can_use_portal boolean,
    must_change_password_on_next_login boolean, number_of_attempts integer, last_password_reset_date timestamp,
    first_login_date timestamp, last_login_date timestamp, security_question varchar, security_answer varchar,
    security_question2 varchar, security_answer2 varchar, security_question3 varchar, security_answer3 varchar,
    allowed_ip_addresses varchar, hidden boolean, administrator_view_only boolean, entity_folder_id varchar,
    history_folder_id varchar, entity_name varchar, entity_description text, created_on_date timestamp,
    created_by varchar, modified_date timestamp, modified_by varchar, state varchar, archived boolean,
    archived_by varchar, archived_date timestamp, all_tags_data varchar, deleted boolean, deleted_by varchar,
    deleted_on timestamp, extension_id varchar, extension_id_type varchar)
LANGUAGE plpgsql STABLE AS $$
#variable_conflict use_column
BEGIN
    RETURN QUERY
    SELECT acc.account_id, acc.password_hash, acc.email_address, acc.first_name,
        acc.middle_initial, acc.last_name, acc.job_title, acc.employee_id, acc.department,
        acc.company, acc.user_identifier, acc.identity_provider_id, acc.account_picture_id,
        acc.home_folder_id, acc.default_folder_id, acc.language_name, acc.user_culture,
        acc.timezone_name, acc.last_usn, acc.authentication_type, acc.user_type, acc.is_active,
        acc.is_confirmed, acc.never_expires, acc.show_hints, acc.can_use_portal,
        acc.must_change_password_on_next_login, acc.number_of_attempts, acc.last_password_reset_date,
        acc.first_login_date, acc.last_login_date, acc.security_question, acc.security_answer,
        acc.security_question2, acc.security_answer2, acc.security_question3, acc.security_answer3,
        acc.allowed_ip_addresses, acc.hidden, acc.administrator_view_only, acc.entity_folder_id,
        acc.history_folder_id, acc.entity_name, acc.entity_description, acc.created_on_date,
        acc.created_by, acc.modified_date, acc.modified_by, acc.state, acc.archived,
        acc.archived_by, acc.archived_date, acc.all_tags_data, acc.deleted, acc.deleted_by,
        acc.deleted_on, acc.extension_id, acc.extension_id_type
    FROM entity_account acc
    WHERE acc.account_id IN (SELECT x.account_id FROM "AssignmentAccountXref"("GetSQLAssignmentXrefForAssignment".assignment_id) x)
      AND NOT acc.deleted;
END $$
GO
-- After an assignment's assignees were saved: the flow tracking data of its folder shows the open
-- assignments of that folder (assignees, start, next milestone, name); the changed row of
-- flow_tracking_folder_data is returned (AssignedTo.SetUnsetIsAssigned puts it on the cached
-- folder).
CREATE OR REPLACE FUNCTION "SetUnsetIsAssigned"(id varchar)
RETURNS TABLE (percent_complete integer, is_complete boolean, flow_id varchar, flow_tracking_id varchar,
    view_page_id varchar, view_page_name varchar, flow_name varchar, process_type_name varchar,
    sub_process_type_name varchar, current_assigned_user varchar, current_assigned_date timestamp,
    next_assignment_milestone_date timestamp, current_assignment_name varchar, status_reason varchar,
    flow_run_id varchar, anticipated_flow_end_time timestamp, end_time timestamp, expected_states text,
    extension_id varchar, entity_id varchar, entity_type_name varchar, deleted boolean, deleted_by varchar,
    deleted_on timestamp, flow_tracking_ex_id varchar, flow_tracking_ex_id_type varchar)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
    folder_id_of varchar;
BEGIN
    SELECT a.entity_folder_id INTO folder_id_of FROM entity_assignment a WHERE a.assignment_id = "SetUnsetIsAssigned".id;
    IF folder_id_of IS NULL THEN
        RETURN;
    END IF;
    RETURN QUERY
    WITH open_a AS (
        SELECT a.assignment_id, a.entity_name, a.start_date,
               (SELECT min(d.d) FROM unnest(ARRAY[a.warn_date, a.late_date, a.escalate_date, a.expiration_date]) d (d) WHERE d.d > LOCALTIMESTAMP) AS next_date
        FROM entity_assignment a
        WHERE a.entity_folder_id = folder_id_of AND a.is_current AND NOT a.completed AND NOT a.deleted
    ), who AS (
        SELECT string_agg(DISTINCT COALESCE(NULLIF(acc.entity_name, ''), acc.account_id), ', ') AS names
        FROM open_a o
        CROSS JOIN LATERAL "AssignmentAccountXref"(o.assignment_id) x
        JOIN entity_account acc ON acc.account_id = x.account_id
    )
    UPDATE flow_tracking_folder_data t SET
        current_assigned_user = left((SELECT who.names FROM who), 500),
        current_assigned_date = (SELECT min(o.start_date) FROM open_a o),
        next_assignment_milestone_date = (SELECT min(o.next_date) FROM open_a o),
        current_assignment_name = left((SELECT string_agg(o.entity_name, ', ' ORDER BY o.start_date) FROM open_a o), 500)
    WHERE t.entity_id = folder_id_of
    RETURNING t.percent_complete, t.is_complete, t.flow_id, t.flow_tracking_id,
        t.view_page_id, t.view_page_name, t.flow_name, t.process_type_name,
        t.sub_process_type_name, t.current_assigned_user, t.current_assigned_date,
        t.next_assignment_milestone_date, t.current_assignment_name, t.status_reason,
        t.flow_run_id, t.anticipated_flow_end_time, t.end_time, t.expected_states,
        t.extension_id, t.entity_id, t.entity_type_name, t.deleted, t.deleted_by,
        t.deleted_on, t.flow_tracking_ex_id, t.flow_tracking_ex_id_type;
END $$
