-- Core module script for PostgreSQL. entity_folder keeps each folder's full path ("/" and the
-- names of the folders above it and its own, as Folder.UpdateFullPath builds it) and nesting
-- level (0 for a root folder, one deeper than the parent below it). FolderService rebuilds them
-- for every folder below a folder (SystemFolders.UpdateFoldersPath after the system folders move).
CREATE OR REPLACE FUNCTION "ReviseChildrenPathAndLevel"(folder_id_to_find varchar)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    WITH RECURSIVE tree (folder_id, full_path, nesting_level) AS (
        SELECT f.folder_id, COALESCE(f.full_path, '/' || f.entity_name), f.nesting_level
        FROM entity_folder f WHERE f.folder_id = folder_id_to_find
        UNION ALL
        SELECT c.folder_id, t.full_path || '/' || c.entity_name, t.nesting_level + 1
        FROM entity_folder c JOIN tree t ON c.entity_folder_id = t.folder_id AND c.folder_id <> t.folder_id
    ) CYCLE folder_id SET is_cycle USING visited
    UPDATE entity_folder f SET full_path = t.full_path, nesting_level = t.nesting_level
    FROM tree t WHERE f.folder_id = t.folder_id AND NOT t.is_cycle AND f.folder_id <> folder_id_to_find;
END $$
GO
CREATE OR REPLACE FUNCTION "RebuildFullPathForChildren"(folder_id_to_find varchar)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    WITH RECURSIVE tree (folder_id, full_path) AS (
        SELECT f.folder_id, COALESCE(f.full_path, '/' || f.entity_name)
        FROM entity_folder f WHERE f.folder_id = folder_id_to_find
        UNION ALL
        SELECT c.folder_id, t.full_path || '/' || c.entity_name
        FROM entity_folder c JOIN tree t ON c.entity_folder_id = t.folder_id AND c.folder_id <> t.folder_id
    ) CYCLE folder_id SET is_cycle USING visited
    UPDATE entity_folder f SET full_path = t.full_path
    FROM tree t WHERE f.folder_id = t.folder_id AND NOT t.is_cycle AND f.folder_id <> folder_id_to_find;
END $$
