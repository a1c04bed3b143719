-- Core module script for PostgreSQL. group_link_xref holds, for each publishing group, every group
-- it reaches through group links, directly or through other groups (the transitive closure of
-- group_link), and the group itself: a member of publishing_group_id counts as a member of every
-- target_group_id (AssignmentService joins account_group_join.group_id to publishing_group_id).
-- Deleted groups have no rows (GroupLinkXref.OnDeleteGroup removes them). GroupLink calls
-- OnAddGroupLink after a link is saved and OnDeleteGroupLink after one is deleted;
-- GroupLinkXref.OnAddGroup / OnUndeleteGroup call OnAddGroup / OnUndeleteGroup. They are functions
-- like the other procedures of these scripts.
CREATE TABLE IF NOT EXISTS group_link_xref (
    publishing_group_id varchar(254) NOT NULL,
    target_group_id varchar(254) NOT NULL,
    PRIMARY KEY (publishing_group_id, target_group_id)
)
GO
-- Makes the table again from entity_group and group_link.
CREATE OR REPLACE FUNCTION "RebuildGroupLinkXref"()
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    DELETE FROM group_link_xref;
    INSERT INTO group_link_xref (publishing_group_id, target_group_id)
    WITH RECURSIVE live AS (
        SELECT g.group_id FROM entity_group g WHERE NOT g.deleted
    ), reach (publishing_group_id, target_group_id) AS (
        SELECT live.group_id, live.group_id FROM live
        UNION
        SELECT l.publishing_group_id, l.target_group_id FROM group_link l
        WHERE l.publishing_group_id IN (SELECT live.group_id FROM live) AND l.target_group_id IN (SELECT live.group_id FROM live)
        UNION
        SELECT r.publishing_group_id, l.target_group_id FROM reach r
        JOIN group_link l ON l.publishing_group_id = r.target_group_id
        WHERE l.target_group_id IN (SELECT live.group_id FROM live)
    )
    SELECT reach.publishing_group_id, reach.target_group_id FROM reach;
END $$
GO
CREATE OR REPLACE FUNCTION "OnAddGroupLink"(gl_id varchar)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    PERFORM "RebuildGroupLinkXref"();
END $$
GO
CREATE OR REPLACE FUNCTION "OnDeleteGroupLink"(target_id varchar, publishing_id varchar)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    PERFORM "RebuildGroupLinkXref"();
END $$
GO
-- A new group reaches itself.
CREATE OR REPLACE FUNCTION "OnAddGroup"(g_id varchar)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    INSERT INTO group_link_xref (publishing_group_id, target_group_id) VALUES (g_id, g_id) ON CONFLICT DO NOTHING;
END $$
GO
-- A group brought back gets its rows and links again.
CREATE OR REPLACE FUNCTION "OnUndeleteGroup"(gr_id varchar)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    PERFORM "RebuildGroupLinkXref"();
END $$
