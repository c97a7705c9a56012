-- Platform database (PostgreSQL 15 stand-in for the SQL Server database that ApiContext and the
-- reference-data Model context call): schemas and the tables that many jobs share.
-- Identifiers are quoted and spelled as the C# code spells them (see notes/CONVENTIONS.md).
-- Later-numbered files add the procedures (functions) and the tables of single jobs.
-- Re-runnable: objects are created only when missing, seed rows only when absent.

SET check_function_bodies = off;

CREATE SCHEMA IF NOT EXISTS "API";
CREATE SCHEMA IF NOT EXISTS "AUDIT";
CREATE SCHEMA IF NOT EXISTS "Alerts";
CREATE SCHEMA IF NOT EXISTS "DataManagement";
CREATE SCHEMA IF NOT EXISTS "PS";
CREATE SCHEMA IF NOT EXISTS "Reports";
CREATE SCHEMA IF NOT EXISTS "Ref";
CREATE SCHEMA IF NOT EXISTS "Dashboard";
-- "dbo" is not a built-in schema in PostgreSQL.
CREATE SCHEMA IF NOT EXISTS "dbo";

-- ---------------------------------------------------------------------------------------------
-- Reference tables
-- ---------------------------------------------------------------------------------------------

-- Ref.ExtractionTable: one row per extracted record type. The IDs are the values of the C# enum
-- LanraTec.Models.Enumerations.ExtractionTable, sent by the code as @ExtractionTableID.
CREATE TABLE IF NOT EXISTS "Ref"."ExtractionTable" (
    "ID"           integer PRIMARY KEY,
    "Description"  varchar(255),
    "TableName"    varchar(255),
    "Abbreviation" varchar(50),
    "CreatedBy"    varchar(255) NOT NULL DEFAULT 'PSAPI',
    "CreatedDate"  timestamp NOT NULL DEFAULT now(),
    "UpdatedBy"    varchar(255),
    "UpdatedDate"  timestamp,
    "IsDeleted"    boolean
);

-- TableName is the platform table of the type, in schema "PS".
INSERT INTO "Ref"."ExtractionTable" ("ID", "Description", "TableName") VALUES
    (1,  'Patient',          'Patient'),
    (2,  'Staff',            'Staff'),
    (3,  'PathologyRequest', 'PathologyRequest'),
    (4,  'PatientVisit',     'PatientVisit'),
    (5,  'AllergicReaction', 'AllergicReaction'),
    (6,  'AppointmentDate',  'AppointmentDate'),
    (7,  'ClinicalHistory',  'ClinicalHistory'),
    (8,  'Consultation',     'Consultation'),
    (9,  'Document',         'Document'),
    (10, 'Immunisation',     'Immunisation'),
    (11, 'MBSBilledRecord',  'MBSBilledRecord'),
    (12, 'Medication',       'Medication'),
    (13, 'Observation',      'Observation'),
    (14, 'PathologyResult',  'PathologyResult'),
    (15, 'PatientLifestyle', 'PatientLifestyle'),
    (16, 'Pregnancy',        'Pregnancy'),
    (17, 'Prescription',     'Prescription'),
    (18, 'VisitReason',      'VisitReason'),
    (19, 'PapSmear',         'PapSmear'),
    (20, 'Birth',            'Birth')
ON CONFLICT ("ID") DO NOTHING;

-- Ref.PostCode: the reference-data Model's PostCodes set (Code, Suburb, Latitude decimal(10,8),
-- Longitude decimal(11,8)); practices point at it through PostCodeID.
CREATE TABLE IF NOT EXISTS "Ref"."PostCode" (
    "ID"          serial PRIMARY KEY,
    "Code"        varchar(10) NOT NULL,
    "Suburb"      varchar(255),
    "Latitude"    numeric(10,8),
    "Longitude"   numeric(11,8),
    "CreatedBy"   varchar(255) NOT NULL DEFAULT 'PSAPI',
    "CreatedDate" timestamp NOT NULL DEFAULT now(),
    "UpdatedBy"   varchar(255),
    "UpdatedDate" timestamp,
    "IsDeleted"   boolean
);

-- ---------------------------------------------------------------------------------------------
-- Organisation: PHNs, practice software packages, practice groups, practices
-- ---------------------------------------------------------------------------------------------

-- dbo.PHN: entity Phn, [Table("[dbo].[PHN]")]. EF6 parses the bracketed name into schema "dbo"
-- and table "PHN" and emits FROM [dbo].[PHN].
CREATE TABLE IF NOT EXISTS "dbo"."PHN" (
    "ID"        serial PRIMARY KEY,
    "PHNName"   varchar(255) NOT NULL,
    "ADGUID"    varchar(50) NOT NULL,
    "IsDeleted" boolean
);

-- Practice software packages (entity PracticeSoftware {ID, PackageName}). PackageName is what
-- the code compares, e.g. "medical director" in the allergic-reaction import.
CREATE TABLE IF NOT EXISTS "dbo"."PracticeSoftware" (
    "ID"          serial PRIMARY KEY,
    "PackageName" varchar(255) NOT NULL
);

INSERT INTO "dbo"."PracticeSoftware" ("ID", "PackageName") VALUES
    (1, 'best practice'),
    (2, 'medical director')
ON CONFLICT ("ID") DO NOTHING;
SELECT setval('"dbo"."PracticeSoftware_ID_seq"', (SELECT max("ID") FROM "dbo"."PracticeSoftware"));

-- Practice groups (entity PracticeGroup {ID, GroupName}).
CREATE TABLE IF NOT EXISTS "dbo"."PracticeGroup" (
    "ID"        serial PRIMARY KEY,
    "GroupName" varchar(255) NOT NULL
);

-- dbo.Practice: one row per practice. Columns are named as entity PracticeInformation names
-- them (EncryptedID is the practice token), plus the extraction settings of entity
-- PracticeExtractValues and the values ingestion writes (MaxPatientID, LastRun).
CREATE TABLE IF NOT EXISTS "dbo"."Practice" (
    "PracticeID"                   serial PRIMARY KEY,
    "OrganisationName"             varchar(255) NOT NULL,
    "Abbreviation"                 varchar(20) NOT NULL,
    "PHNID"                        integer NOT NULL REFERENCES "dbo"."PHN" ("ID"),
    "PracticeSoftwareID"           integer NOT NULL REFERENCES "dbo"."PracticeSoftware" ("ID"),
    "PracticeGroupID"              integer REFERENCES "dbo"."PracticeGroup" ("ID"),
    "PostCodeID"                   integer NOT NULL REFERENCES "Ref"."PostCode" ("ID"),
    "EncryptedID"                  varchar(255),
    "ADGUID"                       varchar(50),
    "AuditExtract"                 boolean NOT NULL DEFAULT false,
    -- A deleted practice is not active: vwPracticeInformation leaves it out.
    "IsDeleted"                    boolean NOT NULL DEFAULT false,
    "ExtractPollingPeriod"         integer NOT NULL DEFAULT 0,
    "ExtractRecordCount"           integer NOT NULL DEFAULT 0,
    "FirstRunExtractPollingPeriod" integer NOT NULL DEFAULT 0,
    "FirstRunExtractRecordCount"   integer NOT NULL DEFAULT 0,
    "ExtractQuietStartHour"        integer NOT NULL DEFAULT 0,
    "ExtractQuietEndHour"          integer NOT NULL DEFAULT 0,
    "LastExtractedRecordCount"     integer NOT NULL DEFAULT 0,
    "Stopped"                      boolean NOT NULL DEFAULT false,
    -- Written by [API].[UpdatePracticeDetails] on every ingestion.
    "MaxPatientID"                 integer,
    "LastRun"                      timestamp
);

-- dbo.vwPracticeInformation: entity PracticeInformation ([Table("vwPracticeInformation")], default
-- schema dbo), the ApiContext.Practices DbQuery. Every mapped column is here.
CREATE OR REPLACE VIEW "dbo"."vwPracticeInformation" AS
SELECT p."PracticeID",
       p."Abbreviation",
       p."ADGUID",
       p."PHNID",
       p."OrganisationName",
       s."PackageName",
       p."EncryptedID",
       p."AuditExtract",
       p."PracticeSoftwareID",
       p."PracticeGroupID",
       p."PostCodeID",
       pc."Code" AS "PostCode"
FROM "dbo"."Practice" p
JOIN "dbo"."PracticeSoftware" s ON s."ID" = p."PracticeSoftwareID"
LEFT JOIN "Ref"."PostCode" pc ON pc."ID" = p."PostCodeID"
WHERE p."IsDeleted" = false;

-- ---------------------------------------------------------------------------------------------
-- Extracted people, per practice. "ID" is the platform's own (new) ID; "PatientID" / "StaffID"
-- is the ID the practice software gave the record (the TVP column of the same name). Other
-- extracted tables (100_ingestion.sql) hold PatientID / StaffID as the code sends them, i.e.
-- already remapped to these "ID" values.
-- ---------------------------------------------------------------------------------------------

-- Columns of PS.udtExtractPatient (in its order) plus the consent flags.
CREATE TABLE IF NOT EXISTS "PS"."Patient" (
    "ID"                     serial PRIMARY KEY,
    "PracticeID"             integer NOT NULL,
    "PatientID"              integer,
    "EID"                    varchar(50),
    "UID"                    varchar(50),
    "ATSI"                   smallint,
    "EthnicCode"             integer,
    "GenderCode"             char(1),
    "SexCode"                integer,
    "StatusCode"             char(1),
    "PatientStatus"          integer,
    "MDStatusCode"           char(1),
    "BPRecordStatus"         integer,
    "Veteran"                boolean,
    "DateFactor"             integer,
    "Created"                timestamp,
    "Updated"                timestamp,
    -- Opt-out set through the web client / RDTS ([API].[SetPatientOptOutStatus], @PracticeSoftware = 0).
    "OptOut"                 boolean NOT NULL DEFAULT false,
    -- Opt-out recorded in the practice software, set by ingestion (@PracticeSoftware = 1).
    "PracticeSoftwareOptOut" boolean NOT NULL DEFAULT false,
    -- [API].[SetPatientSecondaryUsageOptedOutStatus].
    "SecondaryUsageOptedOut" boolean NOT NULL DEFAULT false,
    -- [API].[SetPatientLinkMyDataOptOutStatus].
    "LinkMyDataOptOut"       boolean NOT NULL DEFAULT false,
    UNIQUE ("PracticeID", "PatientID")
);
CREATE INDEX IF NOT EXISTS "Patient_PracticeID_EID_idx" ON "PS"."Patient" ("PracticeID", "EID");

-- Columns of PS.udtExtractStaff (in its order).
CREATE TABLE IF NOT EXISTS "PS"."Staff" (
    "ID"             serial PRIMARY KEY,
    "PracticeID"     integer NOT NULL,
    "StaffID"        integer,
    "StatusCode"     char(1),
    "RecordStatus"   integer,
    "IsDoctor"       boolean,
    "MDStatusCode"   char(1),
    "BPRecordStatus" integer,
    "Created"        timestamp,
    "Updated"        timestamp,
    UNIQUE ("PracticeID", "StaffID")
);
