-- Core module script for PostgreSQL. Folder security: every folder takes its permissions from its
-- security folder (entity_folder.security_folder_id: the folder itself when it does not inherit
-- permissions or has no parent, else the security folder of its parent). The rights of an account
-- on a security folder are those of its account_folder_access_right rows and of the
-- group_folder_access_right rows of its groups (account_group_join, widened through
-- group_link_xref); the SYSTEM account and the members of the administrators group hold every
-- right. The rights are worked out when asked, so no table keeps them. Runs after
-- view_ElementRegistrationPermissions.sql (Dependencies.xml), whose script makes the ORM create
-- entity_folder and account_folder_access_right first.
-- The effective groups of an account: its own groups and the groups they reach through group links.
CREATE OR REPLACE FUNCTION "AccountGroupIds"(acc_id varchar)
RETURNS TABLE (group_id varchar) LANGUAGE plpgsql STABLE AS $$
#variable_conflict use_column
BEGIN
    RETURN QUERY
    SELECT DISTINCT g.gid FROM (
        SELECT j.group_id AS gid FROM account_group_join j WHERE j.account_id = acc_id
        UNION
        SELECT x.target_group_id FROM account_group_join j
        JOIN group_link_xref x ON x.publishing_group_id = j.group_id
        WHERE j.account_id = acc_id
    ) g
    WHERE NOT EXISTS (SELECT 1 FROM entity_group eg WHERE eg.group_id = g.gid AND eg.deleted);
END $$
GO
CREATE OR REPLACE FUNCTION "IsAdministratorAccount"(acc_id varchar)
RETURNS boolean LANGUAGE plpgsql STABLE AS $$
#variable_conflict use_column
BEGIN
    RETURN acc_id = 'SYSTEM ACCOUNT'
        OR EXISTS (SELECT 1 FROM "AccountGroupIds"(acc_id) g WHERE g.group_id = 'ADMINISTRATORS GROUP');
END $$
GO
-- The rights of one account on each security folder it holds rights on (every folder for an
-- administrator).
CREATE OR REPLACE FUNCTION "FolderRightsForAccount"(acc_id varchar)
RETURNS TABLE (account_id varchar, folder_id varchar,
    can_view boolean, can_edit boolean, can_add boolean, can_delete boolean, can_administrate boolean,
    can_see_hidden boolean, can_see_archived boolean, can_view_browse_page boolean, can_open boolean, can_use boolean,
    custom_permission_1 boolean, custom_permission_2 boolean, custom_permission_3 boolean, custom_permission_4 boolean,
    custom_permission_5 boolean, custom_permission_6 boolean, custom_permission_7 boolean, custom_permission_8 boolean,
    custom_permission_9 boolean, custom_permission_10 boolean, custom_permission_11 boolean, custom_permission_12 boolean,
    custom_permission_13 boolean, custom_permission_14 boolean, custom_permission_15 boolean, custom_permission_16 boolean,
    custom_permission_17 boolean, custom_permission_18 boolean, custom_permission_19 boolean, custom_permission_20 boolean)
LANGUAGE plpgsql STABLE AS $$
#variable_conflict use_column
BEGIN
    IF "IsAdministratorAccount"(acc_id) THEN
        RETURN QUERY
        SELECT acc_id, f.folder_id,
            true, true, true, true, true, true, true, true, true, true,
            true, true, true, true, true, true, true, true, true, true,
            true, true, true, true, true, true, true, true, true, true
        FROM entity_folder f;
        RETURN;
    END IF;
    RETURN QUERY
    SELECT acc_id, r.entity_folder_id,
        bool_or(r.can_view), bool_or(r.can_edit), bool_or(r.can_add), bool_or(r.can_delete), bool_or(r.can_administrate),
        bool_or(r.can_see_hidden), bool_or(r.can_see_archived), bool_or(r.can_view_browse_page), bool_or(r.can_open), bool_or(r.can_use),
        bool_or(r.custom_permission_1), bool_or(r.custom_permission_2), bool_or(r.custom_permission_3), bool_or(r.custom_permission_4),
        bool_or(r.custom_permission_5), bool_or(r.custom_permission_6), bool_or(r.custom_permission_7), bool_or(r.custom_permission_8),
        bool_or(r.custom_permission_9), bool_or(r.custom_permission_10), bool_or(r.custom_permission_11), bool_or(r.custom_permission_12),
        bool_or(r.custom_permission_13), bool_or(r.custom_permission_14), bool_or(r.custom_permission_15), bool_or(r.custom_permission_16),
        bool_or(r.custom_permission_17), bool_or(r.custom_permission_18), bool_or(r.custom_permission_19), bool_or(r.custom_permission_20)
    FROM (
        SELECT a.entity_folder_id, a.can_view, a.can_edit, a.can_add, a.can_delete, a.can_administrate,
            a.can_see_hidden, a.can_see_archived, a.can_view_browse_page, a.can_open, a.can_use,
            a.custom_permission_1, a.custom_permission_2, a.custom_permission_3, a.custom_permission_4,
            a.custom_permission_5, a.custom_permission_6, a.custom_permission_7, a.custom_permission_8,
            a.custom_permission_9, a.custom_permission_10, a.custom_permission_11, a.custom_permission_12,
            a.custom_permission_13, a.custom_permission_14, a.custom_permission_15, a.custom_permission_16,
            a.custom_permission_17, a.custom_permission_18, a.custom_permission_19, a.custom_permission_20
        FROM account_folder_access_right a
        WHERE a.account_id = acc_id AND NOT a.deleted
        UNION ALL
        SELECT g.entity_folder_id, g.can_view, g.can_edit, g.can_add, g.can_delete, g.can_administrate,
            g.can_see_hidden, g.can_see_archived, g.can_view_browse_page, g.can_open, g.can_use,
            g.custom_permission_1, g.custom_permission_2, g.custom_permission_3, g.custom_permission_4,
            g.custom_permission_5, g.custom_permission_6, g.custom_permission_7, g.custom_permission_8,
            g.custom_permission_9, g.custom_permission_10, g.custom_permission_11, g.custom_permission_12,
            g.custom_permission_13, g.custom_permission_14, g.custom_permission_15, g.custom_permission_16,
            g.custom_permission_17, g.custom_permission_18, g.custom_permission_19, g.custom_permission_20
        FROM group_folder_access_right g
        WHERE NOT g.deleted AND g.group_id IN (SELECT ag.group_id FROM "AccountGroupIds"(acc_id) ag)
    ) r
    WHERE r.entity_folder_id IS NOT NULL
    GROUP BY r.entity_folder_id;
END $$
GO
-- The rights of every active account (vwGetFolderPerms: account_id, folder_id = security folder).
CREATE OR REPLACE FUNCTION "FolderRightsForAllAccounts"()
RETURNS TABLE (account_id varchar, folder_id varchar,
    can_view boolean, can_edit boolean, can_add boolean, can_delete boolean, can_administrate boolean,
    can_see_hidden boolean, can_see_archived boolean, can_view_browse_page boolean, can_open boolean, can_use boolean,
    custom_permission_1 boolean, custom_permission_2 boolean, custom_permission_3 boolean, custom_permission_4 boolean,
    custom_permission_5 boolean, custom_permission_6 boolean, custom_permission_7 boolean, custom_permission_8 boolean,
    custom_permission_9 boolean, custom_permission_10 boolean, custom_permission_11 boolean, custom_permission_12 boolean,
    custom_permission_13 boolean, custom_permission_14 boolean, custom_permission_15 boolean, custom_permission_16 boolean,
    custom_permission_17 boolean, custom_permission_18 boolean, custom_permission_19 boolean, custom_permission_20 boolean)
LANGUAGE plpgsql STABLE AS $$
#variable_conflict use_column
BEGIN
    RETURN QUERY SELECT r.* FROM entity_account a CROSS JOIN LATERAL "FolderRightsForAccount"(a.account_id) r WHERE NOT a.deleted;
END $$
GO
CREATE OR REPLACE VIEW "vwGetFolderPerms" AS SELECT * FROM "FolderRightsForAllAccounts"()
GO
-- The folders an account sees: not deleted, can_view on their security folder, hidden ones only
-- with can_see_hidden, archived ones only with can_see_archived, administrator-only ones only for
-- administrators.
CREATE OR REPLACE FUNCTION "VisibleFolderIds"(acc_id varchar)
RETURNS TABLE (folder_id varchar) LANGUAGE plpgsql STABLE AS $$
#variable_conflict use_column
DECLARE
    is_admin boolean := "IsAdministratorAccount"(acc_id);
BEGIN
    RETURN QUERY
    SELECT f.folder_id
    FROM entity_folder f
    JOIN "FolderRightsForAccount"(acc_id) r ON r.folder_id = COALESCE(NULLIF(f.security_folder_id, ''), f.folder_id)
    WHERE NOT f.deleted AND r.can_view
      AND (NOT f.hidden OR r.can_see_hidden)
      AND (NOT f.archived OR r.can_see_archived)
      AND (NOT f.administrator_view_only OR is_admin);
END $$
GO
-- GetUserPermissions(user_id, folder_id_to_find): one row with the flags of the account on the
-- security folder of the folder; no row when it holds none (FolderPermissionHelper reads it).
CREATE OR REPLACE FUNCTION "GetUserPermissions"(user_id varchar, folder_id_to_find varchar)
RETURNS TABLE (can_view boolean, can_edit boolean, can_add boolean, can_delete boolean, can_administrate boolean,
    can_see_hidden boolean, can_see_archived boolean, can_view_browse_page boolean, can_open boolean, can_use boolean,
    custom_permission_1 boolean, custom_permission_2 boolean, custom_permission_3 boolean, custom_permission_4 boolean,
    custom_permission_5 boolean, custom_permission_6 boolean, custom_permission_7 boolean, custom_permission_8 boolean,
    custom_permission_9 boolean, custom_permission_10 boolean, custom_permission_11 boolean, custom_permission_12 boolean,
    custom_permission_13 boolean, custom_permission_14 boolean, custom_permission_15 boolean, custom_permission_16 boolean,
    custom_permission_17 boolean, custom_permission_18 boolean, custom_permission_19 boolean, custom_permission_20 boolean)
LANGUAGE plpgsql STABLE AS $$
#variable_conflict use_column
DECLARE
    sec_id varchar;
BEGIN
    SELECT COALESCE(NULLIF(f.security_folder_id, ''), f.folder_id) INTO sec_id FROM entity_folder f WHERE f.folder_id = folder_id_to_find;
    IF sec_id IS NULL THEN
        sec_id := folder_id_to_find;
    END IF;
    RETURN QUERY
    SELECT r.can_view, r.can_edit, r.can_add, r.can_delete, r.can_administrate,
        r.can_see_hidden, r.can_see_archived, r.can_view_browse_page, r.can_open, r.can_use,
        r.custom_permission_1, r.custom_permission_2, r.custom_permission_3, r.custom_permission_4,
        r.custom_permission_5, r.custom_permission_6, r.custom_permission_7, r.custom_permission_8,
        r.custom_permission_9, r.custom_permission_10, r.custom_permission_11, r.custom_permission_12,
        r.custom_permission_13, r.custom_permission_14, r.custom_permission_15, r.custom_permission_16,
        r.custom_permission_17, r.custom_permission_18, r.custom_permission_19, r.custom_permission_20
    FROM "FolderRightsForAccount"(user_id) r
    WHERE r.folder_id = sec_id;
END $$
GO
-- The folders of the account that are tops for it: visible, with no parent or a parent it does
-- not see.
CREATE OR REPLACE FUNCTION "GetRootFoldersForAccount"(user_id_to_find varchar)
RETURNS SETOF entity_folder LANGUAGE plpgsql STABLE AS $$
#variable_conflict use_column
BEGIN
    RETURN QUERY
    WITH v AS (SELECT vf.folder_id FROM "VisibleFolderIds"(user_id_to_find) vf)
    SELECT f.* FROM entity_folder f
    WHERE f.folder_id IN (SELECT v.folder_id FROM v)
      AND (f.entity_folder_id IS NULL OR f.entity_folder_id NOT IN (SELECT v.folder_id FROM v))
    ORDER BY f.folder_order, f.entity_name;
END $$
GO
-- The same for the tree: only folders shown in the tree (and in the user portal when is_user_portal).
-- FolderService.GetRootFoldersForTree drops the ones whose parent it also gets.
CREATE OR REPLACE FUNCTION "GetRootFoldersForTree"(user_id_to_find varchar, is_user_portal boolean DEFAULT false)
RETURNS SETOF entity_folder LANGUAGE plpgsql STABLE AS $$
#variable_conflict use_column
BEGIN
    RETURN QUERY
    WITH v AS (
        SELECT f.folder_id FROM entity_folder f
        WHERE f.folder_id IN (SELECT vf.folder_id FROM "VisibleFolderIds"(user_id_to_find) vf)
          AND f.show_in_tree
          AND (NOT COALESCE(is_user_portal, false) OR COALESCE(f.show_in_user_portal, true))
    )
    SELECT f.* FROM entity_folder f
    WHERE f.folder_id IN (SELECT v.folder_id FROM v)
      AND (f.entity_folder_id IS NULL OR f.entity_folder_id NOT IN (SELECT v.folder_id FROM v))
    ORDER BY f.folder_order, f.entity_name;
END $$
GO
-- The folders right below folder_id_to_find that the account sees.
CREATE OR REPLACE FUNCTION "GetSubFoldersForAccount"(user_id_to_find varchar, folder_id_to_find varchar)
RETURNS SETOF entity_folder LANGUAGE plpgsql STABLE AS $$
#variable_conflict use_column
BEGIN
    RETURN QUERY
    SELECT f.* FROM entity_folder f
    WHERE f.entity_folder_id = folder_id_to_find
      AND f.folder_id <> folder_id_to_find
      AND f.folder_id IN (SELECT vf.folder_id FROM "VisibleFolderIds"(user_id_to_find) vf)
    ORDER BY f.folder_order, f.entity_name;
END $$
GO
-- The same, only the folders shown in the tree.
CREATE OR REPLACE FUNCTION "GetSubFoldersForTree"(user_id_to_find varchar, folder_id_to_find varchar)
RETURNS SETOF entity_folder LANGUAGE plpgsql STABLE AS $$
#variable_conflict use_column
BEGIN
    RETURN QUERY
    SELECT f.* FROM entity_folder f
    WHERE f.entity_folder_id = folder_id_to_find
      AND f.folder_id <> folder_id_to_find
      AND f.show_in_tree
      AND f.folder_id IN (SELECT vf.folder_id FROM "VisibleFolderIds"(user_id_to_find) vf)
    ORDER BY f.folder_order, f.entity_name;
END $$
GO
-- Every folder the account sees.
CREATE OR REPLACE FUNCTION "GetAllFoldersForAccount"(user_id_to_find varchar)
RETURNS SETOF entity_folder LANGUAGE plpgsql STABLE AS $$
#variable_conflict use_column
BEGIN
    RETURN QUERY
    SELECT f.* FROM entity_folder f
    WHERE f.folder_id IN (SELECT vf.folder_id FROM "VisibleFolderIds"(user_id_to_find) vf)
    ORDER BY f.nesting_level, f.folder_order, f.entity_name;
END $$
GO
-- The recent folders of the account (recent_item), newest first, the ones it still sees.
CREATE OR REPLACE FUNCTION "GetRecentFolders"(user_id_to_find varchar)
RETURNS SETOF entity_folder LANGUAGE plpgsql STABLE AS $$
#variable_conflict use_column
BEGIN
    RETURN QUERY
    SELECT f.* FROM entity_folder f
    JOIN recent_item ri ON ri.folder_id = f.folder_id AND ri.user_id = user_id_to_find
    WHERE f.folder_id IN (SELECT vf.folder_id FROM "VisibleFolderIds"(user_id_to_find) vf)
    ORDER BY ri.last_access_date DESC;
END $$
GO
-- Records that the account opened the folder, keeping its max_items latest recent folders.
CREATE OR REPLACE FUNCTION "SetRecentFolder"(user_id varchar, folder_id_to_find varchar, max_items integer)
RETURNS void LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
    INSERT INTO recent_item (id, user_id, folder_id, last_access_date)
    VALUES (gen_random_uuid()::varchar, "SetRecentFolder".user_id, folder_id_to_find, LOCALTIMESTAMP)
    ON CONFLICT (user_id, folder_id) DO UPDATE SET last_access_date = EXCLUDED.last_access_date;
    IF max_items IS NOT NULL AND max_items >= 0 THEN
        DELETE FROM recent_item r
        WHERE r.user_id = "SetRecentFolder".user_id
          AND r.id NOT IN (SELECT k.id FROM recent_item k WHERE k.user_id = "SetRecentFolder".user_id
                           ORDER BY k.last_access_date DESC LIMIT max_items);
    END IF;
END $$
GO
-- Sets the security folder of a folder and of the folders below it (see the header), as
-- FolderSecurityHelper does; only the rows whose security folder differs are written.
CREATE OR REPLACE FUNCTION "RebuildUseInSecurityForFolder"(folder_id_to_find varchar)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    WITH RECURSIVE t (folder_id, sec) AS (
        SELECT f.folder_id,
               CASE WHEN NOT f.inherit_permissions OR p.folder_id IS NULL OR p.folder_id = f.folder_id THEN f.folder_id
                    ELSE COALESCE(NULLIF(p.security_folder_id, ''), p.folder_id) END
        FROM entity_folder f LEFT JOIN entity_folder p ON p.folder_id = f.entity_folder_id
        WHERE f.folder_id = folder_id_to_find
        UNION
        SELECT c.folder_id, CASE WHEN c.inherit_permissions THEN t.sec ELSE c.folder_id END
        FROM entity_folder c JOIN t ON c.entity_folder_id = t.folder_id
        WHERE c.folder_id <> t.folder_id
    )
    UPDATE entity_folder f SET security_folder_id = t.sec
    FROM t
    WHERE f.folder_id = t.folder_id AND f.security_folder_id IS DISTINCT FROM t.sec;
END $$
GO
-- The same for every folder, from the top folders down.
CREATE OR REPLACE FUNCTION "RebuildUseInSecurity"()
RETURNS void LANGUAGE plpgsql AS $$
DECLARE
    top_id varchar;
BEGIN
    FOR top_id IN
        SELECT f.folder_id FROM entity_folder f
        WHERE f.entity_folder_id IS NULL OR f.entity_folder_id = f.folder_id
           OR NOT EXISTS (SELECT 1 FROM entity_folder p WHERE p.folder_id = f.entity_folder_id)
    LOOP
        PERFORM "RebuildUseInSecurityForFolder"(top_id);
    END LOOP;
END $$
GO
-- SystemFolders calls this one after it made the system folders.
CREATE OR REPLACE FUNCTION "UpdateSecurityFolderId"()
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    PERFORM "RebuildUseInSecurity"();
END $$
GO
-- Called after the permissions of a folder changed (its access rights, its inheritance, an
-- assignment placed in it): the folders that take their permissions from it are set again.
CREATE OR REPLACE FUNCTION "RebuildACRForSecurityChildren"(id varchar)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    IF id IS NOT NULL THEN
        PERFORM "RebuildUseInSecurityForFolder"(id);
    END IF;
END $$
GO
-- The rights of an account rest on group_link_xref (its groups and the groups they reach): made
-- again for the account's groups, or for one group.
CREATE OR REPLACE FUNCTION "RebuildCrossReferenceForGroup"(group_id varchar)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    PERFORM "RebuildGroupLinkXref"();
END $$
GO
CREATE OR REPLACE FUNCTION "RebuildCrossReferenceForUser"(user_id varchar)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    IF EXISTS (SELECT 1 FROM account_group_join j WHERE j.account_id = "RebuildCrossReferenceForUser".user_id) THEN
        PERFORM "RebuildGroupLinkXref"();
    END IF;
END $$
