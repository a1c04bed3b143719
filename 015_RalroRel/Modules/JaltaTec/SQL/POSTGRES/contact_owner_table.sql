-- Core module script for PostgreSQL, named after ContactOwnerCreater.SqlScriptName (before it runs
-- the ORM makes the phone, email_address, address and instant_messenger_address tables; it runs
-- after view_ContactInfoSummary.sql, Dependencies.xml, whose object makes other_contact too).
-- contact_owner (OwnerContactInfoData, made by the ORM) holds one row for each owner of contact
-- info, with has_address, has_phone, has_email, has_im and has_other telling which kinds of contact
-- it has. Triggers on the contact tables keep it up to date; until the ORM has made contact_owner
-- they do nothing (on a new database there is no contact info before it is made).
-- True when the contact table tbl (when it is there) holds a contact of the owner.
CREATE OR REPLACE FUNCTION "OwnerHasContact"(tbl varchar, owner varchar)
RETURNS boolean LANGUAGE plpgsql STABLE AS $$
DECLARE
    found_one boolean;
BEGIN
    IF to_regclass(tbl) IS NULL THEN
        RETURN false;
    END IF;
    EXECUTE format('SELECT EXISTS (SELECT 1 FROM %I c WHERE c.owner_id = $1)', tbl) INTO found_one USING owner;
    RETURN found_one;
END $$
GO
CREATE OR REPLACE FUNCTION "ReviseContactOwner"(owner varchar)
RETURNS void LANGUAGE plpgsql AS $$
DECLARE
    flags record;
BEGIN
    IF owner IS NULL OR to_regclass('contact_owner') IS NULL THEN
        RETURN;
    END IF;
    SELECT "OwnerHasContact"('address', owner) AS has_address, "OwnerHasContact"('phone', owner) AS has_phone,
        "OwnerHasContact"('email_address', owner) AS has_email, "OwnerHasContact"('instant_messenger_address', owner) AS has_im,
        "OwnerHasContact"('other_contact', owner) AS has_other
    INTO flags;
    IF NOT (flags.has_address OR flags.has_phone OR flags.has_email OR flags.has_im OR flags.has_other) THEN
        DELETE FROM contact_owner o WHERE o.owner_id = owner;
        RETURN;
    END IF;
    INSERT INTO contact_owner (owner_id, has_address, has_phone, has_email, has_im, has_other)
    VALUES (owner, flags.has_address, flags.has_phone, flags.has_email, flags.has_im, flags.has_other)
    ON CONFLICT (owner_id) DO UPDATE SET has_address = EXCLUDED.has_address, has_phone = EXCLUDED.has_phone,
        has_email = EXCLUDED.has_email, has_im = EXCLUDED.has_im, has_other = EXCLUDED.has_other;
END $$
GO
-- Trigger function of the contact tables: the old and the new owner of the changed row.
CREATE OR REPLACE FUNCTION "ContactOwnerTrigger"()
RETURNS trigger LANGUAGE plpgsql AS $$
BEGIN
    IF TG_OP IN ('UPDATE', 'DELETE') THEN
        PERFORM "ReviseContactOwner"(OLD.owner_id);
    END IF;
    IF TG_OP IN ('INSERT', 'UPDATE') AND (TG_OP = 'INSERT' OR NEW.owner_id IS DISTINCT FROM OLD.owner_id) THEN
        PERFORM "ReviseContactOwner"(NEW.owner_id);
    END IF;
    RETURN NULL;
END $$
GO
-- The triggers on the contact tables there are, and contact_owner filled again when it is there.
DO $do$
DECLARE
    t varchar;
BEGIN
    FOREACH t IN ARRAY ARRAY['address', 'phone', 'email_address', 'instant_messenger_address', 'other_contact'] LOOP
        IF to_regclass(t) IS NOT NULL THEN
            EXECUTE format('DROP TRIGGER IF EXISTS %I ON %I', t || '_contact_owner', t);
            EXECUTE format('CREATE TRIGGER %I AFTER INSERT OR UPDATE OF owner_id OR DELETE ON %I FOR EACH ROW EXECUTE FUNCTION "ContactOwnerTrigger"()',
                t || '_contact_owner', t);
        END IF;
    END LOOP;
    IF to_regclass('contact_owner') IS NOT NULL THEN
        DELETE FROM contact_owner;
        FOREACH t IN ARRAY ARRAY['address', 'phone', 'email_address', 'instant_messenger_address', 'other_contact'] LOOP
            IF to_regclass(t) IS NOT NULL THEN
                EXECUTE format('SELECT "ReviseContactOwner"(c.owner_id) FROM (SELECT DISTINCT owner_id FROM %I) c', t);
            END IF;
        END LOOP;
    END IF;
END $do$
