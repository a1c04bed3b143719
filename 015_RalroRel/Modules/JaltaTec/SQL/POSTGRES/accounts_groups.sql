-- Core module script for PostgreSQL. Group members for GroupService: the members of a group are
-- the accounts joined to it (account_group_join) or to a group publishing to it (group_link_xref);
-- deleted accounts are left out. The abstained accounts of a group are the other accounts. The
-- account lists give account_id then email_address (GroupService reads the columns by position);
-- maximum null means no limit; filterStr comes with its % signs and is matched, case
-- insensitively, against the account id, email address and name.
CREATE OR REPLACE FUNCTION "GroupMemberIds"(gr_id varchar)
RETURNS TABLE (account_id varchar) LANGUAGE plpgsql STABLE AS $$
#variable_conflict use_column
BEGIN
    RETURN QUERY
    SELECT j.account_id FROM account_group_join j WHERE j.group_id = gr_id
    UNION
    SELECT j.account_id FROM account_group_join j
    JOIN group_link_xref x ON x.publishing_group_id = j.group_id
    WHERE x.target_group_id = gr_id;
END $$
GO
CREATE OR REPLACE FUNCTION "GroupAccounts"(gr_id varchar, members boolean, filter_text varchar, max_rows integer)
RETURNS TABLE (account_id varchar, email_address varchar) LANGUAGE plpgsql STABLE AS $$
#variable_conflict use_column
BEGIN
    RETURN QUERY
    SELECT a.account_id, a.email_address FROM entity_account a
    WHERE NOT a.deleted
      AND (a.account_id IN (SELECT m.account_id FROM "GroupMemberIds"(gr_id) m)) = members
      AND (filter_text IS NULL
           OR a.account_id ILIKE filter_text OR a.email_address ILIKE filter_text OR a.entity_name ILIKE filter_text)
    ORDER BY a.email_address, a.account_id
    LIMIT max_rows;
END $$
GO
CREATE OR REPLACE FUNCTION "GetUserCountByGroupId"("groupId" varchar)
RETURNS integer LANGUAGE plpgsql STABLE AS $$
BEGIN
    RETURN (SELECT count(*)::integer FROM "GroupAccounts"("groupId", true, NULL, NULL));
END $$
GO
CREATE OR REPLACE FUNCTION "GetUsersInGroupByGroupId"("groupId" varchar, maximum integer DEFAULT NULL)
RETURNS TABLE (account_id varchar, email_address varchar) LANGUAGE plpgsql STABLE AS $$
BEGIN
    RETURN QUERY SELECT * FROM "GroupAccounts"("groupId", true, NULL, maximum);
END $$
GO
CREATE OR REPLACE FUNCTION "FilterAssociatedAccountsByGroupId"("groupId" varchar, "filterStr" varchar, maximum integer DEFAULT NULL)
RETURNS TABLE (account_id varchar, email_address varchar) LANGUAGE plpgsql STABLE AS $$
BEGIN
    RETURN QUERY SELECT * FROM "GroupAccounts"("groupId", true, "filterStr", maximum);
END $$
GO
CREATE OR REPLACE FUNCTION "GetAbstainedAccountCountByGroupId"("groupId" varchar)
RETURNS integer LANGUAGE plpgsql STABLE AS $$
BEGIN
    RETURN (SELECT count(*)::integer FROM "GroupAccounts"("groupId", false, NULL, NULL));
END $$
GO
CREATE OR REPLACE FUNCTION "GetAbstainedAccountsByGroupId"("groupId" varchar, maximum integer DEFAULT NULL)
RETURNS TABLE (account_id varchar, email_address varchar) LANGUAGE plpgsql STABLE AS $$
BEGIN
    RETURN QUERY SELECT * FROM "GroupAccounts"("groupId", false, NULL, maximum);
END $$
GO
CREATE OR REPLACE FUNCTION "FilterAbstainedAccountsByGroupId"("groupId" varchar, "filterStr" varchar, maximum integer DEFAULT NULL)
RETURNS TABLE (account_id varchar, email_address varchar) LANGUAGE plpgsql STABLE AS $$
BEGIN
    RETURN QUERY SELECT * FROM "GroupAccounts"("groupId", false, "filterStr", maximum);
END $$
