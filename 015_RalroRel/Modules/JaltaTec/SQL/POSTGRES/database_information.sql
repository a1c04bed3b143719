-- Core module script for PostgreSQL. GetTableAndIndexInformation (DatabaseTablesDataSource): for
-- each table of the current schema its row count and its size in pages (of the block size) and
-- MB: total (with indexes and TOAST), used (table and TOAST, without indexes) and data (the
-- table's main fork).
CREATE OR REPLACE FUNCTION "GetTableAndIndexInformation"()
RETURNS TABLE ("TableName" varchar, "RowCounts" bigint, "TotalPages" bigint, "UsedPages" bigint, "DataPages" bigint,
    "TotalSpaceMB" bigint, "UsedSpaceMB" bigint, "DataSpaceMB" bigint)
LANGUAGE plpgsql STABLE AS $$
DECLARE
    block_size bigint := current_setting('block_size')::bigint;
BEGIN
    RETURN QUERY
    SELECT c.relname::varchar,
        COALESCE(s.n_live_tup, GREATEST(c.reltuples, 0)::bigint),
        pg_total_relation_size(c.oid) / block_size,
        pg_table_size(c.oid) / block_size,
        pg_relation_size(c.oid) / block_size,
        pg_total_relation_size(c.oid) / 1048576,
        pg_table_size(c.oid) / 1048576,
        pg_relation_size(c.oid) / 1048576
    FROM pg_class c
    JOIN pg_namespace n ON n.oid = c.relnamespace
    LEFT JOIN pg_stat_user_tables s ON s.relid = c.oid
    WHERE c.relkind IN ('r', 'p') AND n.nspname = current_schema()
    ORDER BY pg_total_relation_size(c.oid) DESC, c.relname;
END $$
