-- Core module script for PostgreSQL, named after ContactInfoSummaryView.SqlScriptName (before it
-- runs the ORM makes the tables of Phone, Address, ContactPriority, InstantMessengerAddress,
-- EmailAddress, OtherContact and OtherContactType). It holds vwContactInfoSummary
-- (ContactInfoService.GetContactSummariesByPreferenceOrder and the ContactInfoSummary data
-- sources): one row for each address, phone, email address, instant messenger address and other
-- contact of an owner: entity_id (the contact's id), owner_id, contact_info_type (the
-- ContactInfoType name), preferenceorder (its contact_preference_order, below 0 when not set),
-- priorityorder (the priority_order of its contact priority, -1 without one), is_secured and
-- summary (the text the contact shows: address line 1, phone number, email address, messenger
-- user name, account). A view over a function, so later changes of the tables' columns cannot be
-- blocked by it.
CREATE OR REPLACE FUNCTION "ContactInfoSummaryRows"()
RETURNS TABLE (entity_id varchar, owner_id varchar, contact_info_type varchar, preferenceorder integer,
    priorityorder integer, is_secured boolean, summary varchar)
LANGUAGE plpgsql STABLE AS $$
#variable_conflict use_column
BEGIN
    RETURN QUERY
    SELECT c.entity_id::varchar, c.owner_id::varchar, c.contact_info_type::varchar, COALESCE(c.preference_order, -1)::integer,
        COALESCE((SELECT p.priority_order FROM contact_priority p WHERE p.id = c.contact_priority_id), -1)::integer,
        COALESCE(c.is_secured, false), c.summary::varchar
    FROM (
        SELECT a.address_id AS entity_id, a.owner_id, 'Address' AS contact_info_type, a.contact_preference_order AS preference_order,
            a.contact_priority_id, a.is_secured, a.address_line1 AS summary
        FROM address a
        UNION ALL
        SELECT ph.phone_id, ph.owner_id, 'Phone', ph.contact_preference_order, ph.contact_priority_id, ph.is_secured, ph.phone_number
        FROM phone ph
        UNION ALL
        SELECT e.email_id, e.owner_id, 'EmailAddress', e.contact_preference_order, e.contact_priority_id, e.is_secured, e.email_address
        FROM email_address e
        UNION ALL
        SELECT im.instant_messenger_id, im.owner_id, 'InstantMessengerAddress', im.contact_preference_order, im.contact_priority_id,
            im.is_secured, im.im_address
        FROM instant_messenger_address im
        UNION ALL
        SELECT o.other_contact_id, o.owner_id, 'Other', o.contact_preference_order, o.contact_priority_id, o.is_secured,
            COALESCE(o.account, '')
        FROM other_contact o
    ) c;
END $$
GO
CREATE OR REPLACE VIEW "vwContactInfoSummary" AS SELECT * FROM "ContactInfoSummaryRows"()
