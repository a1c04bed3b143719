-- Core module script for PostgreSQL. group_link_xref holds, for each publishing group, every group
-- it reaches through group links, directly or through other groups (the transitive closure of
-- group_link). GroupLink calls OnAddGroupLink after a link is saved and OnDeleteGroupLink after one
-- is deleted; both make the table again from group_link.
CREATE TABLE IF NOT EXISTS group_link_xref (
    publishing_group_id varchar(254) NOT NULL,
    target_group_id varchar(254) NOT NULL,
    PRIMARY KEY (publishing_group_id, target_group_id)
)
GO
CREATE OR REPLACE PROCEDURE OnAddGroupLink(gl_id varchar)
LANGUAGE plpgsql AS $$
BEGIN
    DELETE FROM group_link_xref;
    INSERT INTO group_link_xref (publishing_group_id, target_group_id)
    WITH RECURSIVE reach (publishing_group_id, target_group_id) AS (
        SELECT publishing_group_id, target_group_id FROM group_link
        UNION
        SELECT r.publishing_group_id, l.target_group_id FROM reach r JOIN group_link l ON l.publishing_group_id = r.target_group_id
    )
    SELECT publishing_group_id, target_group_id FROM reach;
END $$
GO
CREATE OR REPLACE PROCEDURE OnDeleteGroupLink(target_id varchar, publishing_id varchar)
LANGUAGE plpgsql AS $$
BEGIN
    CALL OnAddGroupLink(NULL);
END $$
