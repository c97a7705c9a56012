-- Practice and PHN administration (job 10) and patient consent (job 11): the procedures these
-- calls use, on the practice and patient tables of 000_core.sql, and the tables only these calls
-- need (SFTP status, job titles, configuration, feedback, components and their third-party
-- software and licences, report frequencies and the practices' report settings).
-- [API].[SetPatientOptOutStatus] is in 100_ingestion.sql; the GP action view dbo.vwGetGpActions
-- is in 700_ref_alerts.sql.
SET check_function_bodies = off;
SET client_min_messages = warning;

-- Tables ------------------------------------------------------------------------------------------

-- SFTP password status of a practice ([API].[GetPracticeSFTPStatus] / [Alerts].[SetPracticeSFTPStatus]).
-- No row = SftpPasswordOptions.None (0).
CREATE TABLE IF NOT EXISTS "dbo"."PracticeSFTPStatus" (
    "PracticeID"     integer PRIMARY KEY,
    "PasswordStatus" integer NOT NULL,
    "UpdatedDate"    timestamp NOT NULL DEFAULT now()
);

-- Job titles ([dbo].[GetJobTitleNames] returns the key as GCPHNID).
CREATE TABLE IF NOT EXISTS "dbo"."JobTitle" (
    "ID"                  serial PRIMARY KEY,
    "JobTitleDescription" varchar(255) NOT NULL
);

-- Platform configuration: the reference-data Model's Configs set ([Table("Ref.Config")]: ID,
-- GoogleGraphScript, ReportResponseHTML, CreatedBy, UpdatedBy) plus FeedbackRecipient, which
-- [dbo].[GetConfig] returns. The code always reads row 1.
CREATE TABLE IF NOT EXISTS "Ref"."Config" (
    "ID"                 integer PRIMARY KEY,
    "GoogleGraphScript"  text,
    "ReportResponseHTML" text,
    "FeedbackRecipient"  varchar(255),
    "CreatedBy"          varchar(255) NOT NULL DEFAULT 'PSAPI',
    "UpdatedBy"          varchar(255)
);
INSERT INTO "Ref"."Config" ("ID", "FeedbackRecipient") VALUES (1, '') ON CONFLICT DO NOTHING;

-- User feedback (entity Feedback is obsolete "Use new [PS].[Feedback] instead": the rows live there).
CREATE TABLE IF NOT EXISTS "PS"."Feedback" (
    "ID"       serial PRIMARY KEY,
    "Date"     timestamp NOT NULL DEFAULT now(),
    "Details"  text,
    "URL"      text,
    "UserName" varchar(255),
    "UserRole" varchar(255)
);

-- Components, the third-party software they use and its licences: the reference-data Model's
-- Components, ThirdPartySoftwares, ComponentThirdPartySoftwares and LicenseDetails sets.
CREATE TABLE IF NOT EXISTS "Ref"."Component" (
    "ID"        serial PRIMARY KEY,
    "Name"      varchar(255),
    "CreatedBy" varchar(255) NOT NULL DEFAULT 'PSAPI'
);

CREATE TABLE IF NOT EXISTS "Ref"."ThirdPartySoftware" (
    "ID"        serial PRIMARY KEY,
    "Name"      varchar(255),
    "CreatedBy" varchar(255) NOT NULL DEFAULT 'PSAPI'
);

CREATE TABLE IF NOT EXISTS "Ref"."ComponentThirdPartySoftware" (
    "ID"                   serial PRIMARY KEY,
    "ComponentID"          integer NOT NULL REFERENCES "Ref"."Component" ("ID"),
    "ThirdPartySoftwareID" integer NOT NULL REFERENCES "Ref"."ThirdPartySoftware" ("ID"),
    "CreatedBy"            varchar(255) NOT NULL DEFAULT 'PSAPI'
);

CREATE TABLE IF NOT EXISTS "Ref"."LicenseDetail" (
    "ID"                            serial PRIMARY KEY,
    "ComponentThirdPartySoftwareID" integer NOT NULL REFERENCES "Ref"."ComponentThirdPartySoftware" ("ID"),
    "Version"                       varchar(20),
    "LicenseTerms"                  text,
    "CreatedBy"                     varchar(200) NOT NULL DEFAULT 'PSAPI',
    "CreatedDate"                   date NOT NULL DEFAULT current_date,
    "UpdatedBy"                     varchar(255),
    "UpdatedDate"                   timestamp,
    "IsDeleted"                     boolean
);

-- Report frequencies (ApiContext.ReportFrequencies reads the view) and the report settings of a
-- practice ([Reports].[UpdateReportFrequency]).
CREATE TABLE IF NOT EXISTS "Reports"."ReportFrequency" (
    "ID"        serial PRIMARY KEY,
    "Frequency" varchar(255) NOT NULL,
    "IsDeleted" boolean
);
-- No call creates frequencies, and a report is made available to a practice with one.
INSERT INTO "Reports"."ReportFrequency" ("Frequency")
SELECT f FROM (VALUES ('Weekly'), ('Fortnightly'), ('Monthly')) AS v(f)
WHERE NOT EXISTS (SELECT 1 FROM "Reports"."ReportFrequency");

CREATE TABLE IF NOT EXISTS "Reports"."PracticeReport" (
    "ID"                serial PRIMARY KEY,
    "PracticeID"        integer NOT NULL,
    "ReportID"          integer NOT NULL,
    "ReportFrequencyID" integer NOT NULL REFERENCES "Reports"."ReportFrequency" ("ID"),
    "CreatedDate"       timestamp NOT NULL DEFAULT now(),
    "UpdatedDate"       timestamp,
    UNIQUE ("PracticeID", "ReportID")
);

-- ApiContext.ReportFrequencies ([Table("[Reports].[vwGetReportFrequencies]")]): ID, Frequency.
CREATE OR REPLACE VIEW "Reports"."vwGetReportFrequencies" AS
    SELECT f."ID", f."Frequency"
    FROM "Reports"."ReportFrequency" f
    WHERE f."IsDeleted" IS NOT TRUE;

-- Table type of API.UpdatePatientStatuses (FullStreamingPatientStatusDetailRecord's SqlMetaData).
DROP FUNCTION IF EXISTS "API"."UpdatePatientStatuses";
DROP TYPE IF EXISTS "PS"."udtPatientStatusDetail";
CREATE TYPE "PS"."udtPatientStatusDetail" AS (
    "EID"           varchar(50),
    "StatusCode"    char(1),
    "PatientStatus" integer
);

-- Practices ---------------------------------------------------------------------------------------

-- EXEC [dbo].[CreatePractice] @PracticeName, @Abbreviation, @PHNID, @PracticeSoftwareID,
-- @PracticeGroupID (DBNull when none), @PostCodeID, @NewID out
DROP FUNCTION IF EXISTS "dbo"."CreatePractice";
CREATE FUNCTION "dbo"."CreatePractice"("PracticeName" text, "Abbreviation" text, "PHNID" integer,
                                       "PracticeSoftwareID" integer, "PracticeGroupID" integer,
                                       "PostCodeID" integer, OUT "NewID" integer)
LANGUAGE sql AS $$
    INSERT INTO "dbo"."Practice" ("OrganisationName", "Abbreviation", "PHNID", "PracticeSoftwareID",
                                  "PracticeGroupID", "PostCodeID")
    VALUES ("CreatePractice"."PracticeName", "CreatePractice"."Abbreviation", "CreatePractice"."PHNID",
            "CreatePractice"."PracticeSoftwareID", "CreatePractice"."PracticeGroupID",
            "CreatePractice"."PostCodeID")
    RETURNING "PracticeID";
$$;

-- EXEC [dbo].[GetPractice] @PracticeID, read into the entity PracticeInformation (every mapped
-- column); a deleted practice is not found.
DROP FUNCTION IF EXISTS "dbo"."GetPractice";
CREATE FUNCTION "dbo"."GetPractice"("PracticeID" integer)
RETURNS SETOF "dbo"."vwPracticeInformation"
LANGUAGE sql STABLE AS $$
    SELECT * FROM "dbo"."vwPracticeInformation" v
    WHERE v."PracticeID" = "GetPractice"."PracticeID";
$$;

-- [dbo].[GetPracticeByName] and [dbo].[GetPracticeByAbbreviation] are read straight into
-- PracticeModel, so the columns carry its names (GraphId = ADGUID, PracticeToken = EncryptedID,
-- as the PracticeInformation -> PracticeModel map renames them). Names compare without regard to
-- case, as under SQL Server's default collation.
DROP FUNCTION IF EXISTS "dbo"."GetPracticeByName";
CREATE FUNCTION "dbo"."GetPracticeByName"("PracticeName" text)
RETURNS TABLE("Id" integer, "Name" text, "Abbreviation" text, "PHNId" integer, "Package" text,
              "PracticeSoftwareID" integer, "PracticeGroupID" integer, "PostCodeID" integer,
              "PostCode" text, "GraphId" text, "PracticeToken" text)
LANGUAGE sql STABLE AS $$
    SELECT v."PracticeID", v."OrganisationName", v."Abbreviation", v."PHNID", v."PackageName",
           v."PracticeSoftwareID", v."PracticeGroupID", v."PostCodeID", v."PostCode", v."ADGUID",
           v."EncryptedID"
    FROM "dbo"."vwPracticeInformation" v
    WHERE lower(v."OrganisationName") = lower("GetPracticeByName"."PracticeName")
    ORDER BY v."PracticeID";
$$;

DROP FUNCTION IF EXISTS "dbo"."GetPracticeByAbbreviation";
CREATE FUNCTION "dbo"."GetPracticeByAbbreviation"("Abbreviation" text)
RETURNS TABLE("Id" integer, "Name" text, "Abbreviation" text, "PHNId" integer, "Package" text,
              "PracticeSoftwareID" integer, "PracticeGroupID" integer, "PostCodeID" integer,
              "PostCode" text, "GraphId" text, "PracticeToken" text)
LANGUAGE sql STABLE AS $$
    SELECT v."PracticeID", v."OrganisationName", v."Abbreviation", v."PHNID", v."PackageName",
           v."PracticeSoftwareID", v."PracticeGroupID", v."PostCodeID", v."PostCode", v."ADGUID",
           v."EncryptedID"
    FROM "dbo"."vwPracticeInformation" v
    WHERE lower(v."Abbreviation") = lower("GetPracticeByAbbreviation"."Abbreviation")
    ORDER BY v."PracticeID";
$$;

-- EXEC [dbo].[UpdatePractice] @PracticeID, @PracticeName, @Abbreviation, @PHNID,
-- @PracticeSoftwareID, @PracticeGroupID (DBNull when none), @PostCodeID
DROP FUNCTION IF EXISTS "dbo"."UpdatePractice";
CREATE FUNCTION "dbo"."UpdatePractice"("PracticeID" integer, "PracticeName" text, "Abbreviation" text,
                                       "PHNID" integer, "PracticeSoftwareID" integer,
                                       "PracticeGroupID" integer, "PostCodeID" integer)
RETURNS void
LANGUAGE sql AS $$
    UPDATE "dbo"."Practice"
    SET "OrganisationName"   = "UpdatePractice"."PracticeName",
        "Abbreviation"       = "UpdatePractice"."Abbreviation",
        "PHNID"              = "UpdatePractice"."PHNID",
        "PracticeSoftwareID" = "UpdatePractice"."PracticeSoftwareID",
        "PracticeGroupID"    = "UpdatePractice"."PracticeGroupID",
        "PostCodeID"         = "UpdatePractice"."PostCodeID"
    WHERE "PracticeID" = "UpdatePractice"."PracticeID";
$$;

-- EXEC [dbo].[UpdatePracticeToken] @PracticeID, @PracticeToken: the token is kept as EncryptedID.
DROP FUNCTION IF EXISTS "dbo"."UpdatePracticeToken";
CREATE FUNCTION "dbo"."UpdatePracticeToken"("PracticeID" integer, "PracticeToken" text)
RETURNS void
LANGUAGE sql AS $$
    UPDATE "dbo"."Practice" SET "EncryptedID" = "UpdatePracticeToken"."PracticeToken"
    WHERE "PracticeID" = "UpdatePracticeToken"."PracticeID";
$$;

-- EXEC [dbo].[UpdatePracticeADGUID] @PracticeID, @GUID (the practice's AD group).
DROP FUNCTION IF EXISTS "dbo"."UpdatePracticeADGUID";
CREATE FUNCTION "dbo"."UpdatePracticeADGUID"("PracticeID" integer, "GUID" uuid)
RETURNS void
LANGUAGE sql AS $$
    UPDATE "dbo"."Practice" SET "ADGUID" = "UpdatePracticeADGUID"."GUID"::text
    WHERE "PracticeID" = "UpdatePracticeADGUID"."PracticeID";
$$;

-- EXEC [PS].[GetPracticeDetailsForADGUID] @ADGuid -> PracticeDetailModel {PracticeID, PracticeToken}:
-- the (active) practice of that AD group.
DROP FUNCTION IF EXISTS "PS"."GetPracticeDetailsForADGUID";
CREATE FUNCTION "PS"."GetPracticeDetailsForADGUID"("ADGuid" uuid)
RETURNS TABLE("PracticeID" integer, "PracticeToken" text)
LANGUAGE sql STABLE AS $$
    SELECT v."PracticeID", v."EncryptedID"
    FROM "dbo"."vwPracticeInformation" v
    WHERE lower(v."ADGUID") = "GetPracticeDetailsForADGUID"."ADGuid"::text
    ORDER BY v."PracticeID";
$$;

-- EXEC [dbo].[GetPracticeGroups] -> PracticeGroup {ID, GroupName}
DROP FUNCTION IF EXISTS "dbo"."GetPracticeGroups";
CREATE FUNCTION "dbo"."GetPracticeGroups"()
RETURNS TABLE("ID" integer, "GroupName" text)
LANGUAGE sql STABLE AS $$
    SELECT g."ID", g."GroupName" FROM "dbo"."PracticeGroup" g ORDER BY g."ID";
$$;

-- EXEC [DataManagement].[GetPracticeSoftwarePackageNames] -> PracticeSoftware {ID, PackageName}
DROP FUNCTION IF EXISTS "DataManagement"."GetPracticeSoftwarePackageNames";
CREATE FUNCTION "DataManagement"."GetPracticeSoftwarePackageNames"()
RETURNS TABLE("ID" integer, "PackageName" text)
LANGUAGE sql STABLE AS $$
    SELECT s."ID", s."PackageName" FROM "dbo"."PracticeSoftware" s ORDER BY s."ID";
$$;

-- EXEC [API].[GetPracticeSFTPStatus] @PracticeID -> SftpStatus {PasswordStatus}; no row when the
-- practice has no status (the code then answers SftpPasswordOptions.None).
DROP FUNCTION IF EXISTS "API"."GetPracticeSFTPStatus";
CREATE FUNCTION "API"."GetPracticeSFTPStatus"("PracticeID" integer)
RETURNS TABLE("PasswordStatus" integer)
LANGUAGE sql STABLE AS $$
    SELECT s."PasswordStatus" FROM "dbo"."PracticeSFTPStatus" s
    WHERE s."PracticeID" = "GetPracticeSFTPStatus"."PracticeID";
$$;

-- EXEC [Alerts].[SetPracticeSFTPStatus] @PracticeID: marks the practice's SFTP password status as
-- set (1).
DROP FUNCTION IF EXISTS "Alerts"."SetPracticeSFTPStatus";
CREATE FUNCTION "Alerts"."SetPracticeSFTPStatus"("PracticeID" integer)
RETURNS void
LANGUAGE sql AS $$
    INSERT INTO "dbo"."PracticeSFTPStatus" ("PracticeID", "PasswordStatus")
    VALUES ("SetPracticeSFTPStatus"."PracticeID", 1)
    ON CONFLICT ("PracticeID") DO UPDATE SET "PasswordStatus" = 1, "UpdatedDate" = now();
$$;

-- PHNs, post codes, job titles, configuration, feedback ------------------------------------------

-- EXEC [AUDIT].[GetPHNDetails] @PHNID -> PHNDetailModel {ID, PHNName, ADGUID}: the PHN's row.
DROP FUNCTION IF EXISTS "AUDIT"."GetPHNDetails";
CREATE FUNCTION "AUDIT"."GetPHNDetails"("PHNID" integer)
RETURNS TABLE("ID" integer, "PHNName" text, "ADGUID" text)
LANGUAGE sql STABLE AS $$
    SELECT p."ID", p."PHNName", p."ADGUID" FROM "dbo"."PHN" p
    WHERE p."ID" = "GetPHNDetails"."PHNID";
$$;

-- EXEC [dbo].[GetJobTitleNames] -> JobTitleName {GCPHNID, JobTitleDescription}
DROP FUNCTION IF EXISTS "dbo"."GetJobTitleNames";
CREATE FUNCTION "dbo"."GetJobTitleNames"()
RETURNS TABLE("GCPHNID" integer, "JobTitleDescription" text)
LANGUAGE sql STABLE AS $$
    SELECT j."ID", j."JobTitleDescription" FROM "dbo"."JobTitle" j
    ORDER BY j."JobTitleDescription", j."ID";
$$;

-- [dbo].[GetConfig] @ID -> Config {GCPHNID, FeedbackRecipient}
DROP FUNCTION IF EXISTS "dbo"."GetConfig";
CREATE FUNCTION "dbo"."GetConfig"("ID" integer)
RETURNS TABLE("GCPHNID" integer, "FeedbackRecipient" text)
LANGUAGE sql STABLE AS $$
    SELECT c."ID", c."FeedbackRecipient" FROM "Ref"."Config" c WHERE c."ID" = "GetConfig"."ID";
$$;

-- EXEC [dbo].[CreateFeedback] @URL, @UserName, @UserRole, @Details (model strings: a C# null is
-- "not supplied").
DROP FUNCTION IF EXISTS "dbo"."CreateFeedback";
CREATE FUNCTION "dbo"."CreateFeedback"("URL" text DEFAULT NULL, "UserName" text DEFAULT NULL,
                                       "UserRole" text DEFAULT NULL, "Details" text DEFAULT NULL)
RETURNS void
LANGUAGE sql AS $$
    INSERT INTO "PS"."Feedback" ("URL", "UserName", "UserRole", "Details")
    VALUES ("CreateFeedback"."URL", "CreateFeedback"."UserName", "CreateFeedback"."UserRole",
            "CreateFeedback"."Details");
$$;

-- EXEC [dbo].[GetFeedback] -> Feedback {GCPHNID, Date, Details, URL, UserName, UserRole}
DROP FUNCTION IF EXISTS "dbo"."GetFeedback";
CREATE FUNCTION "dbo"."GetFeedback"()
RETURNS TABLE("GCPHNID" integer, "Date" timestamp, "Details" text, "URL" text, "UserName" text,
              "UserRole" text)
LANGUAGE sql STABLE AS $$
    SELECT f."ID", f."Date", f."Details", f."URL", f."UserName", f."UserRole"
    FROM "PS"."Feedback" f ORDER BY f."Date" DESC, f."ID" DESC;
$$;

-- Third-party software and licences ---------------------------------------------------------------

-- EXEC [API].[GetThirdPartySoftwareByComponent] @ComponentID
-- -> ThirdPartySoftwareDetailModel {Name, Version, LicenseDetailID}: one row per licence.
DROP FUNCTION IF EXISTS "API"."GetThirdPartySoftwareByComponent";
CREATE FUNCTION "API"."GetThirdPartySoftwareByComponent"("ComponentID" integer)
RETURNS TABLE("Name" text, "Version" text, "LicenseDetailID" integer)
LANGUAGE sql STABLE AS $$
    SELECT t."Name", l."Version", l."ID"
    FROM "Ref"."ComponentThirdPartySoftware" ct
    JOIN "Ref"."ThirdPartySoftware" t ON t."ID" = ct."ThirdPartySoftwareID"
    JOIN "Ref"."LicenseDetail" l ON l."ComponentThirdPartySoftwareID" = ct."ID"
    WHERE ct."ComponentID" = "GetThirdPartySoftwareByComponent"."ComponentID"
      AND l."IsDeleted" IS NOT TRUE
    ORDER BY t."Name", l."ID";
$$;

-- EXEC [API].[GetLicenseDetail] @ID -> LicenseDetailModel {ID, Version, LicenseTerms}
DROP FUNCTION IF EXISTS "API"."GetLicenseDetail";
CREATE FUNCTION "API"."GetLicenseDetail"("ID" integer)
RETURNS TABLE("ID" integer, "Version" text, "LicenseTerms" text)
LANGUAGE sql STABLE AS $$
    SELECT l."ID", l."Version", l."LicenseTerms" FROM "Ref"."LicenseDetail" l
    WHERE l."ID" = "GetLicenseDetail"."ID";
$$;

-- Report frequency of a practice's report ---------------------------------------------------------

-- EXEC [Reports].[UpdateReportFrequency] @PracticeID, @ReportID, @ReportFrequencyID
DROP FUNCTION IF EXISTS "Reports"."UpdateReportFrequency";
CREATE FUNCTION "Reports"."UpdateReportFrequency"("PracticeID" integer, "ReportID" integer,
                                                  "ReportFrequencyID" integer)
RETURNS void
LANGUAGE sql AS $$
    UPDATE "Reports"."PracticeReport"
    SET "ReportFrequencyID" = "UpdateReportFrequency"."ReportFrequencyID", "UpdatedDate" = now()
    WHERE "PracticeID" = "UpdateReportFrequency"."PracticeID"
      AND "ReportID" = "UpdateReportFrequency"."ReportID";
$$;

-- Patient consent ---------------------------------------------------------------------------------

-- EXEC [API].[GetPatientOptOutStatus] @EID, @PracticeID -> OptOutStatus {PatientOptOutStatus}:
-- > 0 when opted out through the web client / RDTS or in the practice software.
DROP FUNCTION IF EXISTS "API"."GetPatientOptOutStatus";
CREATE FUNCTION "API"."GetPatientOptOutStatus"("EID" text, "PracticeID" integer)
RETURNS TABLE("PatientOptOutStatus" integer)
LANGUAGE sql STABLE AS $$
    SELECT p."OptOut"::int + p."PracticeSoftwareOptOut"::int
    FROM "PS"."Patient" p
    WHERE p."PracticeID" = "GetPatientOptOutStatus"."PracticeID"
      AND p."EID" = "GetPatientOptOutStatus"."EID"
    ORDER BY p."ID"
    LIMIT 1;
$$;

-- EXEC [API].[SetPatientSecondaryUsageOptedOutStatus] @EID, @PracticeID, @Status
DROP FUNCTION IF EXISTS "API"."SetPatientSecondaryUsageOptedOutStatus";
CREATE FUNCTION "API"."SetPatientSecondaryUsageOptedOutStatus"("EID" text, "PracticeID" integer, "Status" boolean)
RETURNS void
LANGUAGE sql AS $$
    UPDATE "PS"."Patient" SET "SecondaryUsageOptedOut" = "SetPatientSecondaryUsageOptedOutStatus"."Status"
    WHERE "PracticeID" = "SetPatientSecondaryUsageOptedOutStatus"."PracticeID"
      AND "EID" = "SetPatientSecondaryUsageOptedOutStatus"."EID";
$$;

-- EXEC [API].[SetPatientLinkMyDataOptOutStatus] @EID, @PracticeID, @Status
DROP FUNCTION IF EXISTS "API"."SetPatientLinkMyDataOptOutStatus";
CREATE FUNCTION "API"."SetPatientLinkMyDataOptOutStatus"("EID" text, "PracticeID" integer, "Status" boolean)
RETURNS void
LANGUAGE sql AS $$
    UPDATE "PS"."Patient" SET "LinkMyDataOptOut" = "SetPatientLinkMyDataOptOutStatus"."Status"
    WHERE "PracticeID" = "SetPatientLinkMyDataOptOutStatus"."PracticeID"
      AND "EID" = "SetPatientLinkMyDataOptOutStatus"."EID";
$$;

-- API.UpdatePatientStatuses (CommandType.StoredProcedure): @PracticeID, @PatientStatusDetails
-- PS.udtPatientStatusDetail (EID, StatusCode, PatientStatus): the practice's patients by EID.
CREATE FUNCTION "API"."UpdatePatientStatuses"("PracticeID" integer, "PatientStatusDetails" jsonb)
RETURNS void
LANGUAGE sql AS $$
    UPDATE "PS"."Patient" p
    SET "StatusCode" = d."StatusCode", "PatientStatus" = d."PatientStatus"
    FROM jsonb_populate_recordset(NULL::"PS"."udtPatientStatusDetail",
                                  "UpdatePatientStatuses"."PatientStatusDetails") AS d
    WHERE p."PracticeID" = "UpdatePatientStatuses"."PracticeID"
      AND p."EID" = d."EID";
$$;

-- EXEC [API].[GetPatientSharingDetail] @EID, @PracticeID -> PatientSharingDetailModel
-- {LanraTecOptOut, PracticeSoftwareOptOut, DoNotAllowSecondaryUsage, DoNotLinkMyData}
DROP FUNCTION IF EXISTS "API"."GetPatientSharingDetail";
CREATE FUNCTION "API"."GetPatientSharingDetail"("EID" text, "PracticeID" integer)
RETURNS TABLE("LanraTecOptOut" boolean, "PracticeSoftwareOptOut" boolean,
              "DoNotAllowSecondaryUsage" boolean, "DoNotLinkMyData" boolean)
LANGUAGE sql STABLE AS $$
    SELECT p."OptOut", p."PracticeSoftwareOptOut", p."SecondaryUsageOptedOut", p."LinkMyDataOptOut"
    FROM "PS"."Patient" p
    WHERE p."PracticeID" = "GetPatientSharingDetail"."PracticeID"
      AND p."EID" = "GetPatientSharingDetail"."EID"
    ORDER BY p."ID"
    LIMIT 1;
$$;
