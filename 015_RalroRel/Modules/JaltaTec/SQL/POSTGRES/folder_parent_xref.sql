-- Core module script for PostgreSQL. folder_parent_xref (made at boot from
-- FolderParentXref.GetTableStructure) holds one row for every folder (folder_id) and each folder
-- below it at any depth (child_folder_id). The entity_folder triggers call
-- ReviseFolderParentForNewFolder after a folder is inserted and ReviseFolderParentByMoveFolder after
-- its parent changed; the folder delete trigger removes the rows of a deleted folder.
CREATE OR REPLACE FUNCTION "ReviseFolderParentByMoveFolder"(moved_folder_id varchar, new_parent_id varchar)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    -- The moved folder and the folders below it lose the folders that were above the moved folder.
    DELETE FROM folder_parent_xref
    WHERE (child_folder_id = moved_folder_id
           OR child_folder_id IN (SELECT b.child_folder_id FROM folder_parent_xref b WHERE b.folder_id = moved_folder_id))
      AND folder_id <> moved_folder_id
      AND folder_id NOT IN (SELECT b.child_folder_id FROM folder_parent_xref b WHERE b.folder_id = moved_folder_id);
    -- They get the new parent and every folder above it.
    INSERT INTO folder_parent_xref (folder_id, child_folder_id)
    SELECT above.folder_id, moved.child_folder_id
    FROM (SELECT new_parent_id AS folder_id WHERE new_parent_id IS NOT NULL
          UNION
          SELECT x.folder_id FROM folder_parent_xref x WHERE x.child_folder_id = new_parent_id) above
    CROSS JOIN (SELECT moved_folder_id AS child_folder_id
          UNION
          SELECT b.child_folder_id FROM folder_parent_xref b WHERE b.folder_id = moved_folder_id) moved
    ON CONFLICT DO NOTHING;
END $$
GO
-- A new folder is placed like a folder moved under its parent, so folders stored before their
-- parent (the system folders are) get the folders above it too. A new folder without a security
-- folder takes the one FolderSecurityHelper.GetSecurityFolderId gives: its own when it does not
-- inherit permissions or has no parent, else its parent's (the parent itself when that has none).
CREATE OR REPLACE FUNCTION "ReviseFolderParentForNewFolder"(new_folder_id varchar)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    PERFORM "ReviseFolderParentByMoveFolder"(new_folder_id, (SELECT f.entity_folder_id FROM entity_folder f WHERE f.folder_id = new_folder_id));
    UPDATE entity_folder f
    SET security_folder_id = CASE WHEN f.inherit_permissions IS NOT TRUE OR p.folder_id IS NULL THEN f.folder_id
                                  ELSE COALESCE(NULLIF(p.security_folder_id, ''), p.folder_id) END
    FROM entity_folder n LEFT JOIN entity_folder p ON p.folder_id = n.entity_folder_id AND p.folder_id <> n.folder_id
    WHERE f.folder_id = new_folder_id AND n.folder_id = new_folder_id AND COALESCE(f.security_folder_id, '') = '';
END $$
