-- Core module script for PostgreSQL. Element registrations: backups in the history folder
-- (ElementRegistrationBackup) and rules that look like duplicates (RuleEditService).
-- CreateElementRegistrationBackup copies the registration element_registration_id, and its
-- element_configuration_data row, under the ids new_comp_id (a new id when null) and
-- new_config_data_id (else the new id + '.Data') into the registration's history folder as an
-- archive; the copy is named checkpoint when one is given, described by comment and marked as modified by
-- modified_by. Returns the id of the copy.
CREATE OR REPLACE FUNCTION "CreateElementRegistrationBackup"(element_registration_id varchar, checkpoint varchar,
    comment varchar, new_comp_id varchar, new_config_data_id varchar, modified_by varchar)
RETURNS varchar LANGUAGE plpgsql AS $$
DECLARE
    src jsonb;
    new_id varchar := COALESCE(NULLIF(new_comp_id, ''), gen_random_uuid()::varchar);
    data_id varchar;
    new_data_id varchar;
BEGIN
    SELECT to_jsonb(e) INTO src FROM element_registration e WHERE e.component_registration_id = element_registration_id;
    IF src IS NULL THEN
        RAISE EXCEPTION 'element registration % not found', element_registration_id;
    END IF;
    data_id := src ->> 'component_registration_data_id';
    IF data_id IS NOT NULL THEN
        new_data_id := COALESCE(NULLIF(new_config_data_id, ''), new_id || '.Data');
        INSERT INTO element_configuration_data (component_config_data_id, data)
        SELECT new_data_id, d.data FROM element_configuration_data d WHERE d.component_config_data_id = data_id;
        IF NOT FOUND THEN
            new_data_id := NULL;
        END IF;
    END IF;
    INSERT INTO element_registration
    SELECT (jsonb_populate_record(NULL::element_registration, src || jsonb_build_object(
        'component_registration_id', new_id,
        'component_registration_data_id', new_data_id,
        'entity_folder_id', COALESCE(src ->> 'history_folder_id', src ->> 'entity_folder_id'),
        'history_folder_id', NULL,
        'is_archive', true,
        'entity_name', COALESCE(NULLIF(checkpoint, ''), src ->> 'entity_name'),
        'entity_description', COALESCE(comment, src ->> 'entity_description'),
        'created_by', COALESCE("CreateElementRegistrationBackup".modified_by, src ->> 'created_by'),
        'created_on_date', LOCALTIMESTAMP,
        'modified_by', COALESCE("CreateElementRegistrationBackup".modified_by, src ->> 'modified_by'),
        'modified_date', LOCALTIMESTAMP))).*;
    RETURN new_id;
END $$
GO
-- The other rules whose index phrases (rule_phrase) hold every phrase of phrasesList (comma
-- separated, compared in lower case), with their name and the full path of their folder.
CREATE OR REPLACE FUNCTION "FindDuplicatesRules"("ruleId" varchar, "phrasesList" varchar)
RETURNS TABLE (component_registration_id varchar, entity_name varchar, full_path text) LANGUAGE plpgsql STABLE AS $$
#variable_conflict use_column
DECLARE
    wanted varchar[];
BEGIN
    SELECT array_agg(DISTINCT lower(btrim(p))) INTO wanted
    FROM unnest(string_to_array(COALESCE("phrasesList", ''), ',')) p
    WHERE btrim(p) <> '';
    IF wanted IS NULL THEN
        RETURN;
    END IF;
    RETURN QUERY
    SELECT m.rule_id::varchar, e.entity_name::varchar, f.full_path::text
    FROM (SELECT rp.rule_id FROM rule_phrase rp
          WHERE rp.phrase = ANY (wanted) AND rp.rule_id IS DISTINCT FROM "ruleId"
          GROUP BY rp.rule_id
          HAVING count(DISTINCT rp.phrase) = array_length(wanted, 1)) m
    LEFT JOIN element_registration e ON e.component_registration_id = m.rule_id AND NOT e.deleted
    LEFT JOIN entity_folder f ON f.folder_id = e.entity_folder_id;
END $$
