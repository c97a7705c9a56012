-- Ingestion of an extracted batch (ApiContext.InsertExtractedData and the calls it makes), and
-- the per-practice deletes DeleteAppointmentDatesForPractice / DeleteMBSBilledForPractice.
-- Every procedure the code calls is a function of the same schema and name (notes/CONVENTIONS.md).
-- Re-runnable: types and tables are created only when missing, functions and views replaced.

SET check_function_bodies = off;

-- ---------------------------------------------------------------------------------------------
-- Table-valued parameter types: the SqlMetaData columns of src/Api/FullStreaming*Record.cs, in
-- the same order and with the same names (the stand-in takes the column names from here).
-- ---------------------------------------------------------------------------------------------

-- udtExtractPatient (FullStreamingPatientRecord.cs)
DO $$ BEGIN CREATE TYPE "PS"."udtExtractPatient" AS (
    "PatientID"            integer,
    "EID"                  varchar(50),
    "UID"                  varchar(50),
    "ATSI"                 smallint,
    "EthnicCode"           integer,
    "GenderCode"           char(1),
    "SexCode"              integer,
    "StatusCode"           char(1),
    "PatientStatus"        integer,
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Veteran"              boolean,
    "DateFactor"           integer,
    "Created"              timestamp,
    "Updated"              timestamp
); EXCEPTION WHEN duplicate_object THEN NULL; END $$;

-- udtExtractStaff (FullStreamingStaffRecord.cs)
DO $$ BEGIN CREATE TYPE "PS"."udtExtractStaff" AS (
    "StaffID"              integer,
    "StatusCode"           char(1),
    "RecordStatus"         integer,
    "IsDoctor"             boolean,
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Created"              timestamp,
    "Updated"              timestamp
); EXCEPTION WHEN duplicate_object THEN NULL; END $$;

-- udtExtractPathologyRequest (FullStreamingPathologyRequestRecord.cs)
DO $$ BEGIN CREATE TYPE "PS"."udtExtractPathologyRequest" AS (
    "PatientID"            integer,
    "PathologyRequestID"   integer,
    "StaffID"              integer,
    "RequestDate"          timestamp,
    "ReportDate"           timestamp,
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "TestName"             varchar(250),
    "Created"              timestamp,
    "Updated"              timestamp
); EXCEPTION WHEN duplicate_object THEN NULL; END $$;

-- udtExtractPatientVisit (FullStreamingPatientVisitRecord.cs)
DO $$ BEGIN CREATE TYPE "PS"."udtExtractPatientVisit" AS (
    "PatientVisitID"       integer,
    "PatientID"            integer,
    "StaffID"              integer,
    "VisitDate"            timestamp,
    "Cancelled"            boolean,
    "Location"             varchar(100),
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Created"              timestamp,
    "Updated"              timestamp
); EXCEPTION WHEN duplicate_object THEN NULL; END $$;

-- udtExtractAllergicReaction (FullStreamingAllergicReactionRecord.cs)
DO $$ BEGIN CREATE TYPE "PS"."udtExtractAllergicReaction" AS (
    "PatientID"            integer,
    "AllergicReactionID"   integer,
    "StaffID"              integer,
    "AllergyType"          integer,
    "AllergicTo"           varchar(50),
    "Reaction"             varchar(50),
    "Severity"             integer,
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Created"              timestamp,
    "Updated"              timestamp
); EXCEPTION WHEN duplicate_object THEN NULL; END $$;

-- udtExtractAppointmentDate (FullStreamingAppointmentDateRecord.cs)
DO $$ BEGIN CREATE TYPE "PS"."udtExtractAppointmentDate" AS (
    "AppointmentDateID"    integer,
    "PatientID"            integer,
    "StaffID"              integer,
    "AppointmentDate"      timestamp,
    "MDFlag"               integer,
    "BPAppointmentCode"    integer,
    "Location"             varchar(100),
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Created"              timestamp,
    "Updated"              timestamp
); EXCEPTION WHEN duplicate_object THEN NULL; END $$;

-- udtExtractClinicalHistory (FullStreamingClinicalHistoryRecord.cs)
DO $$ BEGIN CREATE TYPE "PS"."udtExtractClinicalHistory" AS (
    "ClinicalHistoryID"    integer,
    "PatientID"            integer,
    "StaffID"              integer,
    "YearTranspired"       integer,
    "MDDocle"              varchar(80),
    "BPTermID"             integer,
    "Reason"               varchar(250),
    "ProvisionalDiagnosis" boolean,
    "MDActive"             boolean,
    "BPStatusCode"         integer,
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Created"              timestamp,
    "Updated"              timestamp
); EXCEPTION WHEN duplicate_object THEN NULL; END $$;

-- udtExtractConsultation (FullStreamingConsultationRecord.cs)
DO $$ BEGIN CREATE TYPE "PS"."udtExtractConsultation" AS (
    "ConsultationID"       integer,
    "PatientID"            integer,
    "StaffID"              integer,
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Date"                 timestamp,
    "Created"              timestamp,
    "Updated"              timestamp
); EXCEPTION WHEN duplicate_object THEN NULL; END $$;

-- udtExtractDocument (FullStreamingDocumentRecord.cs)
DO $$ BEGIN CREATE TYPE "PS"."udtExtractDocument" AS (
    "PatientID"            integer,
    "DocumentID"           integer,
    "Category"             varchar(50),
    "DateReceived"         timestamp,
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "DocumentFrom"         varchar(100),
    "MDNotation"           char(1),
    "BPNotation"           integer,
    "CheckedByID"          integer,
    "CheckedDate"          timestamp,
    "Created"              timestamp,
    "Updated"              timestamp
); EXCEPTION WHEN duplicate_object THEN NULL; END $$;

-- udtExtractImmunisation (FullStreamingImmunisationRecord.cs)
DO $$ BEGIN CREATE TYPE "PS"."udtExtractImmunisation" AS (
    "ImmunisationID"       integer,
    "PatientID"            integer,
    "StaffID"              integer,
    "ImmunisationDate"     timestamp,
    "VaccineName"          varchar(50),
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Created"              timestamp,
    "Updated"              timestamp
); EXCEPTION WHEN duplicate_object THEN NULL; END $$;

-- udtExtractMBSBilledRecord (FullStreamingMBSBilledRecordRecord.cs)
DO $$ BEGIN CREATE TYPE "PS"."udtExtractMBSBilledRecord" AS (
    "MBSBilledRecordID"    integer,
    "PatientVisitID"       integer,
    "Date"                 timestamp,
    "MBSItem"              integer,
    "Cancelled"            boolean,
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Created"              timestamp,
    "Updated"              timestamp
); EXCEPTION WHEN duplicate_object THEN NULL; END $$;

-- udtExtractMedication (FullStreamingMedicationRecord.cs)
DO $$ BEGIN CREATE TYPE "PS"."udtExtractMedication" AS (
    "MedicationID"         integer,
    "PatientID"            integer,
    "StaffID"              integer,
    "DrugNumber"           integer,
    "Dose"                 varchar(50),
    "Quantity"             integer,
    "Repeats"              smallint,
    "FirstDate"            timestamp,
    "LastDate"             timestamp,
    "CeasedDate"           timestamp,
    "MDDrugStatus"         char(1),
    "BPDrugStatus"         integer,
    "MDFrequency"          varchar(10),
    "BPFrequency"          integer,
    "MDRoute"              char(2),
    "BPRoute"              integer,
    "MDDocle"              varchar(80),
    "BPTermID"             integer,
    "Reason"               varchar(250),
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Created"              timestamp,
    "Updated"              timestamp
); EXCEPTION WHEN duplicate_object THEN NULL; END $$;

-- udtExtractObservation (FullStreamingObservationRecord.cs)
DO $$ BEGIN CREATE TYPE "PS"."udtExtractObservation" AS (
    "ObservationID"        integer,
    "PatientID"            integer,
    "StaffID"              integer,
    "Type"                 varchar(15),
    "Measurement"          varchar(32),
    "Date"                 timestamp,
    "MDAction"             char(1),
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Created"              timestamp,
    "Updated"              timestamp
); EXCEPTION WHEN duplicate_object THEN NULL; END $$;

-- udtExtractPathologyResult (FullStreamingPathologyResultRecord.cs)
DO $$ BEGIN CREATE TYPE "PS"."udtExtractPathologyResult" AS (
    "PathologyResultID"    integer,
    "PathologyRequestID"   integer,
    "Date"                 timestamp,
    "LOINC"                varchar(50),
    "Resultname"           varchar(20),
    "Result"               varchar(20),
    "Units"                varchar(20),
    "Range"                varchar(20),
    "AbnormalFlag"         char(3),
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Created"              timestamp,
    "Updated"              timestamp
); EXCEPTION WHEN duplicate_object THEN NULL; END $$;

-- udtExtractPatientLifestyle (FullStreamingPatientLifestyleRecord.cs)
DO $$ BEGIN CREATE TYPE "PS"."udtExtractPatientLifestyle" AS (
    "PatientLifestyleID"   integer,
    "PatientID"            integer,
    "MDAllergyStatus"      varchar(20),
    "BPAllergyStatus"      integer,
    "MDSmokingStatus"      char(1),
    "BPSmokingStatus"      integer,
    "MDAlcoholStatus"      integer,
    "BPAlcoholStatus"      integer,
    "AuditC"               integer,
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "LivesAlone"           boolean,
    "RACF"                 boolean,
    "Created"              timestamp,
    "Updated"              timestamp
); EXCEPTION WHEN duplicate_object THEN NULL; END $$;

-- udtExtractPregnancy (FullStreamingPregnancyRecord.cs)
DO $$ BEGIN CREATE TYPE "PS"."udtExtractPregnancy" AS (
    "PatientID"            integer,
    "PregnancyID"          integer,
    "EDC"                  timestamp,
    "EDCUS"                timestamp,
    "LNMPDate"             timestamp,
    "EndDate"              timestamp,
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Created"              timestamp,
    "Updated"              timestamp
); EXCEPTION WHEN duplicate_object THEN NULL; END $$;

-- udtExtractPrescription (FullStreamingPrescriptionRecord.cs)
DO $$ BEGIN CREATE TYPE "PS"."udtExtractPrescription" AS (
    "PrescriptionID"       integer,
    "PatientID"            integer,
    "StaffID"              integer,
    "DrugNumber"           integer,
    "DrugName"             varchar(150),
    "Strength"             varchar(80),
    "Dose"                 varchar(50),
    "MDFrequency"          varchar(10),
    "BPFrequency"          integer,
    "MDRoute"              char(2),
    "BPRoute"              integer,
    "Quantity"             integer,
    "Repeats"              smallint,
    "Date"                 timestamp,
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Created"              timestamp,
    "Updated"              timestamp
); EXCEPTION WHEN duplicate_object THEN NULL; END $$;

-- udtExtractVisitReason (FullStreamingVisitReasonRecord.cs)
DO $$ BEGIN CREATE TYPE "PS"."udtExtractVisitReason" AS (
    "PatientID"            integer,
    "VisitReasonID"        integer,
    "StaffID"              integer,
    "VisitDate"            timestamp,
    "MDDocle"              varchar(80),
    "BPTermID"             char(12),
    "Reason"               varchar(250),
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Created"              timestamp,
    "Updated"              timestamp
); EXCEPTION WHEN duplicate_object THEN NULL; END $$;

-- udtExtractPapSmear (FullStreamingPapSmearRecord.cs)
DO $$ BEGIN CREATE TYPE "PS"."udtExtractPapSmear" AS (
    "PatientID"            integer,
    "PapSmearID"           integer,
    "StaffID"              integer,
    "PapDate"              timestamp,
    "MDPapCode"            char(1),
    "BPPapCode"            integer,
    "HPV"                  boolean,
    "EndOcx"               boolean,
    "Created"              timestamp,
    "Updated"              timestamp,
    "OptOut"               boolean
); EXCEPTION WHEN duplicate_object THEN NULL; END $$;

-- udtExtractBirth (FullStreamingBirthRecord.cs)
DO $$ BEGIN CREATE TYPE "PS"."udtExtractBirth" AS (
    "BirthID"              integer,
    "PatientID"            integer,
    "PregnancyID"          integer,
    "Weight"               integer,
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Created"              timestamp,
    "Updated"              timestamp
); EXCEPTION WHEN duplicate_object THEN NULL; END $$;

-- PS.udtPatientID (FullStreamingPatientIDRecord.cs)
DO $$ BEGIN CREATE TYPE "PS"."udtPatientID" AS (
    "PatientID"            integer
); EXCEPTION WHEN duplicate_object THEN NULL; END $$;

-- ---------------------------------------------------------------------------------------------
-- Extracted records, one table per record type (PS.Patient and PS.Staff are in 000_core.sql).
-- "ID" is the platform's (new) ID, "PracticeID" the practice; the other columns are the TVP's.
-- The record's own ID column (e.g. "MedicationID") is the ID the practice software gave it and is
-- unique per practice, so a re-sent record updates the stored row. PatientID, StaffID,
-- PatientVisitID, PathologyRequestID, PregnancyID and CheckedByID are stored as the code sends
-- them: remapped to the platform IDs when the code found a mapping, otherwise as extracted.
-- ---------------------------------------------------------------------------------------------

CREATE TABLE IF NOT EXISTS "PS"."PathologyRequest" (
    "ID"                   serial PRIMARY KEY,
    "PracticeID"           integer NOT NULL,
    "PatientID"            integer,
    "PathologyRequestID"   integer,
    "StaffID"              integer,
    "RequestDate"          timestamp,
    "ReportDate"           timestamp,
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "TestName"             varchar(250),
    "Created"              timestamp,
    "Updated"              timestamp,
    UNIQUE ("PracticeID", "PathologyRequestID")
);

CREATE TABLE IF NOT EXISTS "PS"."PatientVisit" (
    "ID"                   serial PRIMARY KEY,
    "PracticeID"           integer NOT NULL,
    "PatientVisitID"       integer,
    "PatientID"            integer,
    "StaffID"              integer,
    "VisitDate"            timestamp,
    "Cancelled"            boolean,
    "Location"             varchar(100),
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Created"              timestamp,
    "Updated"              timestamp,
    UNIQUE ("PracticeID", "PatientVisitID")
);

CREATE TABLE IF NOT EXISTS "PS"."AllergicReaction" (
    "ID"                   serial PRIMARY KEY,
    "PracticeID"           integer NOT NULL,
    "PatientID"            integer,
    "AllergicReactionID"   integer,
    "StaffID"              integer,
    "AllergyType"          integer,
    "AllergicTo"           varchar(50),
    "Reaction"             varchar(50),
    "Severity"             integer,
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Created"              timestamp,
    "Updated"              timestamp,
    UNIQUE ("PracticeID", "AllergicReactionID")
);

CREATE TABLE IF NOT EXISTS "PS"."AppointmentDate" (
    "ID"                   serial PRIMARY KEY,
    "PracticeID"           integer NOT NULL,
    "AppointmentDateID"    integer,
    "PatientID"            integer,
    "StaffID"              integer,
    "AppointmentDate"      timestamp,
    "MDFlag"               integer,
    "BPAppointmentCode"    integer,
    "Location"             varchar(100),
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Created"              timestamp,
    "Updated"              timestamp,
    UNIQUE ("PracticeID", "AppointmentDateID")
);

CREATE TABLE IF NOT EXISTS "PS"."ClinicalHistory" (
    "ID"                   serial PRIMARY KEY,
    "PracticeID"           integer NOT NULL,
    "ClinicalHistoryID"    integer,
    "PatientID"            integer,
    "StaffID"              integer,
    "YearTranspired"       integer,
    "MDDocle"              varchar(80),
    "BPTermID"             integer,
    "Reason"               varchar(250),
    "ProvisionalDiagnosis" boolean,
    "MDActive"             boolean,
    "BPStatusCode"         integer,
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Created"              timestamp,
    "Updated"              timestamp,
    UNIQUE ("PracticeID", "ClinicalHistoryID")
);

CREATE TABLE IF NOT EXISTS "PS"."Consultation" (
    "ID"                   serial PRIMARY KEY,
    "PracticeID"           integer NOT NULL,
    "ConsultationID"       integer,
    "PatientID"            integer,
    "StaffID"              integer,
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Date"                 timestamp,
    "Created"              timestamp,
    "Updated"              timestamp,
    UNIQUE ("PracticeID", "ConsultationID")
);

CREATE TABLE IF NOT EXISTS "PS"."Document" (
    "ID"                   serial PRIMARY KEY,
    "PracticeID"           integer NOT NULL,
    "PatientID"            integer,
    "DocumentID"           integer,
    "Category"             varchar(50),
    "DateReceived"         timestamp,
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "DocumentFrom"         varchar(100),
    "MDNotation"           char(1),
    "BPNotation"           integer,
    "CheckedByID"          integer,
    "CheckedDate"          timestamp,
    "Created"              timestamp,
    "Updated"              timestamp,
    UNIQUE ("PracticeID", "DocumentID")
);

CREATE TABLE IF NOT EXISTS "PS"."Immunisation" (
    "ID"                   serial PRIMARY KEY,
    "PracticeID"           integer NOT NULL,
    "ImmunisationID"       integer,
    "PatientID"            integer,
    "StaffID"              integer,
    "ImmunisationDate"     timestamp,
    "VaccineName"          varchar(50),
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Created"              timestamp,
    "Updated"              timestamp,
    UNIQUE ("PracticeID", "ImmunisationID")
);

CREATE TABLE IF NOT EXISTS "PS"."MBSBilledRecord" (
    "ID"                   serial PRIMARY KEY,
    "PracticeID"           integer NOT NULL,
    "MBSBilledRecordID"    integer,
    "PatientVisitID"       integer,
    "Date"                 timestamp,
    "MBSItem"              integer,
    "Cancelled"            boolean,
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Created"              timestamp,
    "Updated"              timestamp,
    UNIQUE ("PracticeID", "MBSBilledRecordID")
);

CREATE TABLE IF NOT EXISTS "PS"."Medication" (
    "ID"                   serial PRIMARY KEY,
    "PracticeID"           integer NOT NULL,
    "MedicationID"         integer,
    "PatientID"            integer,
    "StaffID"              integer,
    "DrugNumber"           integer,
    "Dose"                 varchar(50),
    "Quantity"             integer,
    "Repeats"              smallint,
    "FirstDate"            timestamp,
    "LastDate"             timestamp,
    "CeasedDate"           timestamp,
    "MDDrugStatus"         char(1),
    "BPDrugStatus"         integer,
    "MDFrequency"          varchar(10),
    "BPFrequency"          integer,
    "MDRoute"              char(2),
    "BPRoute"              integer,
    "MDDocle"              varchar(80),
    "BPTermID"             integer,
    "Reason"               varchar(250),
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Created"              timestamp,
    "Updated"              timestamp,
    UNIQUE ("PracticeID", "MedicationID")
);

CREATE TABLE IF NOT EXISTS "PS"."Observation" (
    "ID"                   serial PRIMARY KEY,
    "PracticeID"           integer NOT NULL,
    "ObservationID"        integer,
    "PatientID"            integer,
    "StaffID"              integer,
    "Type"                 varchar(15),
    "Measurement"          varchar(32),
    "Date"                 timestamp,
    "MDAction"             char(1),
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Created"              timestamp,
    "Updated"              timestamp,
    UNIQUE ("PracticeID", "ObservationID")
);

CREATE TABLE IF NOT EXISTS "PS"."PathologyResult" (
    "ID"                   serial PRIMARY KEY,
    "PracticeID"           integer NOT NULL,
    "PathologyResultID"    integer,
    "PathologyRequestID"   integer,
    "Date"                 timestamp,
    "LOINC"                varchar(50),
    "Resultname"           varchar(20),
    "Result"               varchar(20),
    "Units"                varchar(20),
    "Range"                varchar(20),
    "AbnormalFlag"         char(3),
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Created"              timestamp,
    "Updated"              timestamp,
    UNIQUE ("PracticeID", "PathologyResultID")
);

CREATE TABLE IF NOT EXISTS "PS"."PatientLifestyle" (
    "ID"                   serial PRIMARY KEY,
    "PracticeID"           integer NOT NULL,
    "PatientLifestyleID"   integer,
    "PatientID"            integer,
    "MDAllergyStatus"      varchar(20),
    "BPAllergyStatus"      integer,
    "MDSmokingStatus"      char(1),
    "BPSmokingStatus"      integer,
    "MDAlcoholStatus"      integer,
    "BPAlcoholStatus"      integer,
    "AuditC"               integer,
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "LivesAlone"           boolean,
    "RACF"                 boolean,
    "Created"              timestamp,
    "Updated"              timestamp,
    UNIQUE ("PracticeID", "PatientLifestyleID")
);

CREATE TABLE IF NOT EXISTS "PS"."Pregnancy" (
    "ID"                   serial PRIMARY KEY,
    "PracticeID"           integer NOT NULL,
    "PatientID"            integer,
    "PregnancyID"          integer,
    "EDC"                  timestamp,
    "EDCUS"                timestamp,
    "LNMPDate"             timestamp,
    "EndDate"              timestamp,
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Created"              timestamp,
    "Updated"              timestamp,
    UNIQUE ("PracticeID", "PregnancyID")
);

CREATE TABLE IF NOT EXISTS "PS"."Prescription" (
    "ID"                   serial PRIMARY KEY,
    "PracticeID"           integer NOT NULL,
    "PrescriptionID"       integer,
    "PatientID"            integer,
    "StaffID"              integer,
    "DrugNumber"           integer,
    "DrugName"             varchar(150),
    "Strength"             varchar(80),
    "Dose"                 varchar(50),
    "MDFrequency"          varchar(10),
    "BPFrequency"          integer,
    "MDRoute"              char(2),
    "BPRoute"              integer,
    "Quantity"             integer,
    "Repeats"              smallint,
    "Date"                 timestamp,
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Created"              timestamp,
    "Updated"              timestamp,
    UNIQUE ("PracticeID", "PrescriptionID")
);

CREATE TABLE IF NOT EXISTS "PS"."VisitReason" (
    "ID"                   serial PRIMARY KEY,
    "PracticeID"           integer NOT NULL,
    "PatientID"            integer,
    "VisitReasonID"        integer,
    "StaffID"              integer,
    "VisitDate"            timestamp,
    "MDDocle"              varchar(80),
    "BPTermID"             char(12),
    "Reason"               varchar(250),
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Created"              timestamp,
    "Updated"              timestamp,
    UNIQUE ("PracticeID", "VisitReasonID")
);

CREATE TABLE IF NOT EXISTS "PS"."PapSmear" (
    "ID"                   serial PRIMARY KEY,
    "PracticeID"           integer NOT NULL,
    "PatientID"            integer,
    "PapSmearID"           integer,
    "StaffID"              integer,
    "PapDate"              timestamp,
    "MDPapCode"            char(1),
    "BPPapCode"            integer,
    "HPV"                  boolean,
    "EndOcx"               boolean,
    "Created"              timestamp,
    "Updated"              timestamp,
    "OptOut"               boolean,
    UNIQUE ("PracticeID", "PapSmearID")
);

CREATE TABLE IF NOT EXISTS "PS"."Birth" (
    "ID"                   serial PRIMARY KEY,
    "PracticeID"           integer NOT NULL,
    "BirthID"              integer,
    "PatientID"            integer,
    "PregnancyID"          integer,
    "Weight"               integer,
    "MDStatusCode"         char(1),
    "BPRecordStatus"       integer,
    "Created"              timestamp,
    "Updated"              timestamp,
    UNIQUE ("PracticeID", "BirthID")
);

-- Every extracted record with its type, practice, platform ID and original (extracted) ID.
-- Used for the maximum ID and the current record count of a type.
CREATE OR REPLACE VIEW "PS"."vwExtractedRecord" AS
SELECT 1  AS "ExtractionTableID", "PracticeID", "ID", "PatientID" AS "OriginalID" FROM "PS"."Patient"
UNION ALL
SELECT 2  AS "ExtractionTableID", "PracticeID", "ID", "StaffID" AS "OriginalID" FROM "PS"."Staff"
UNION ALL
SELECT 3  AS "ExtractionTableID", "PracticeID", "ID", "PathologyRequestID" AS "OriginalID" FROM "PS"."PathologyRequest"
UNION ALL
SELECT 4  AS "ExtractionTableID", "PracticeID", "ID", "PatientVisitID" AS "OriginalID" FROM "PS"."PatientVisit"
UNION ALL
SELECT 5  AS "ExtractionTableID", "PracticeID", "ID", "AllergicReactionID" AS "OriginalID" FROM "PS"."AllergicReaction"
UNION ALL
SELECT 6  AS "ExtractionTableID", "PracticeID", "ID", "AppointmentDateID" AS "OriginalID" FROM "PS"."AppointmentDate"
UNION ALL
SELECT 7  AS "ExtractionTableID", "PracticeID", "ID", "ClinicalHistoryID" AS "OriginalID" FROM "PS"."ClinicalHistory"
UNION ALL
SELECT 8  AS "ExtractionTableID", "PracticeID", "ID", "ConsultationID" AS "OriginalID" FROM "PS"."Consultation"
UNION ALL
SELECT 9  AS "ExtractionTableID", "PracticeID", "ID", "DocumentID" AS "OriginalID" FROM "PS"."Document"
UNION ALL
SELECT 10 AS "ExtractionTableID", "PracticeID", "ID", "ImmunisationID" AS "OriginalID" FROM "PS"."Immunisation"
UNION ALL
SELECT 11 AS "ExtractionTableID", "PracticeID", "ID", "MBSBilledRecordID" AS "OriginalID" FROM "PS"."MBSBilledRecord"
UNION ALL
SELECT 12 AS "ExtractionTableID", "PracticeID", "ID", "MedicationID" AS "OriginalID" FROM "PS"."Medication"
UNION ALL
SELECT 13 AS "ExtractionTableID", "PracticeID", "ID", "ObservationID" AS "OriginalID" FROM "PS"."Observation"
UNION ALL
SELECT 14 AS "ExtractionTableID", "PracticeID", "ID", "PathologyResultID" AS "OriginalID" FROM "PS"."PathologyResult"
UNION ALL
SELECT 15 AS "ExtractionTableID", "PracticeID", "ID", "PatientLifestyleID" AS "OriginalID" FROM "PS"."PatientLifestyle"
UNION ALL
SELECT 16 AS "ExtractionTableID", "PracticeID", "ID", "PregnancyID" AS "OriginalID" FROM "PS"."Pregnancy"
UNION ALL
SELECT 17 AS "ExtractionTableID", "PracticeID", "ID", "PrescriptionID" AS "OriginalID" FROM "PS"."Prescription"
UNION ALL
SELECT 18 AS "ExtractionTableID", "PracticeID", "ID", "VisitReasonID" AS "OriginalID" FROM "PS"."VisitReason"
UNION ALL
SELECT 19 AS "ExtractionTableID", "PracticeID", "ID", "PapSmearID" AS "OriginalID" FROM "PS"."PapSmear"
UNION ALL
SELECT 20 AS "ExtractionTableID", "PracticeID", "ID", "BirthID" AS "OriginalID" FROM "PS"."Birth";

-- ---------------------------------------------------------------------------------------------
-- Import procedures: API.Create*(@PracticeID int, @ImportTable <TVP>), called by ADO with
-- CommandType.StoredProcedure (parameters by name). Rows are upserted by (PracticeID, original
-- ID); when one batch holds the same original ID twice, the last row wins. The four whose ID
-- mapping the code reads return one row per stored record: (Original<X>ID, New<X>ID).
-- As in SQL Server, the table parameter may be left out: an empty list arrives so and stores nothing.
-- ---------------------------------------------------------------------------------------------

CREATE OR REPLACE FUNCTION "API"."CreatePatients"("PracticeID" integer, "ImportTable" jsonb DEFAULT NULL)
RETURNS TABLE("OriginalPatientID" integer, "NewPatientID" integer)
LANGUAGE sql AS $$
WITH stored AS (
    INSERT INTO "PS"."Patient" ("PracticeID", "PatientID", "EID", "UID", "ATSI", "EthnicCode", "GenderCode", "SexCode", "StatusCode", "PatientStatus", "MDStatusCode", "BPRecordStatus", "Veteran", "DateFactor", "Created", "Updated")
    SELECT "CreatePatients"."PracticeID", s."PatientID", s."EID", s."UID", s."ATSI", s."EthnicCode", s."GenderCode", s."SexCode", s."StatusCode", s."PatientStatus", s."MDStatusCode", s."BPRecordStatus", s."Veteran", s."DateFactor", s."Created", s."Updated"
    FROM (SELECT DISTINCT ON (r."PatientID") r.*
          FROM jsonb_populate_recordset(NULL::"PS"."udtExtractPatient", "CreatePatients"."ImportTable") WITH ORDINALITY AS r
          ORDER BY r."PatientID", r.ordinality DESC) AS s
    ON CONFLICT ("PracticeID", "PatientID") DO UPDATE SET
            "EID" = EXCLUDED."EID",
            "UID" = EXCLUDED."UID",
            "ATSI" = EXCLUDED."ATSI",
            "EthnicCode" = EXCLUDED."EthnicCode",
            "GenderCode" = EXCLUDED."GenderCode",
            "SexCode" = EXCLUDED."SexCode",
            "StatusCode" = EXCLUDED."StatusCode",
            "PatientStatus" = EXCLUDED."PatientStatus",
            "MDStatusCode" = EXCLUDED."MDStatusCode",
            "BPRecordStatus" = EXCLUDED."BPRecordStatus",
            "Veteran" = EXCLUDED."Veteran",
            "DateFactor" = EXCLUDED."DateFactor",
            "Created" = EXCLUDED."Created",
            "Updated" = EXCLUDED."Updated"
    RETURNING "PatientID", "ID"
)
SELECT stored."PatientID", stored."ID" FROM stored;
$$;

CREATE OR REPLACE FUNCTION "API"."CreateStaffMembers"("PracticeID" integer, "ImportTable" jsonb DEFAULT NULL)
RETURNS TABLE("OriginalStaffID" integer, "NewStaffID" integer)
LANGUAGE sql AS $$
WITH stored AS (
    INSERT INTO "PS"."Staff" ("PracticeID", "StaffID", "StatusCode", "RecordStatus", "IsDoctor", "MDStatusCode", "BPRecordStatus", "Created", "Updated")
    SELECT "CreateStaffMembers"."PracticeID", s."StaffID", s."StatusCode", s."RecordStatus", s."IsDoctor", s."MDStatusCode", s."BPRecordStatus", s."Created", s."Updated"
    FROM (SELECT DISTINCT ON (r."StaffID") r.*
          FROM jsonb_populate_recordset(NULL::"PS"."udtExtractStaff", "CreateStaffMembers"."ImportTable") WITH ORDINALITY AS r
          ORDER BY r."StaffID", r.ordinality DESC) AS s
    ON CONFLICT ("PracticeID", "StaffID") DO UPDATE SET
            "StatusCode" = EXCLUDED."StatusCode",
            "RecordStatus" = EXCLUDED."RecordStatus",
            "IsDoctor" = EXCLUDED."IsDoctor",
            "MDStatusCode" = EXCLUDED."MDStatusCode",
            "BPRecordStatus" = EXCLUDED."BPRecordStatus",
            "Created" = EXCLUDED."Created",
            "Updated" = EXCLUDED."Updated"
    RETURNING "StaffID", "ID"
)
SELECT stored."StaffID", stored."ID" FROM stored;
$$;

CREATE OR REPLACE FUNCTION "API"."CreatePathologyRequests"("PracticeID" integer, "ImportTable" jsonb DEFAULT NULL)
RETURNS TABLE("OriginalPathologyRequestID" integer, "NewPathologyRequestID" integer)
LANGUAGE sql AS $$
WITH stored AS (
    INSERT INTO "PS"."PathologyRequest" ("PracticeID", "PatientID", "PathologyRequestID", "StaffID", "RequestDate", "ReportDate", "MDStatusCode", "BPRecordStatus", "TestName", "Created", "Updated")
    SELECT "CreatePathologyRequests"."PracticeID", s."PatientID", s."PathologyRequestID", s."StaffID", s."RequestDate", s."ReportDate", s."MDStatusCode", s."BPRecordStatus", s."TestName", s."Created", s."Updated"
    FROM (SELECT DISTINCT ON (r."PathologyRequestID") r.*
          FROM jsonb_populate_recordset(NULL::"PS"."udtExtractPathologyRequest", "CreatePathologyRequests"."ImportTable") WITH ORDINALITY AS r
          ORDER BY r."PathologyRequestID", r.ordinality DESC) AS s
    ON CONFLICT ("PracticeID", "PathologyRequestID") DO UPDATE SET
            "PatientID" = EXCLUDED."PatientID",
            "StaffID" = EXCLUDED."StaffID",
            "RequestDate" = EXCLUDED."RequestDate",
            "ReportDate" = EXCLUDED."ReportDate",
            "MDStatusCode" = EXCLUDED."MDStatusCode",
            "BPRecordStatus" = EXCLUDED."BPRecordStatus",
            "TestName" = EXCLUDED."TestName",
            "Created" = EXCLUDED."Created",
            "Updated" = EXCLUDED."Updated"
    RETURNING "PathologyRequestID", "ID"
)
SELECT stored."PathologyRequestID", stored."ID" FROM stored;
$$;

CREATE OR REPLACE FUNCTION "API"."CreatePatientVisits"("PracticeID" integer, "ImportTable" jsonb DEFAULT NULL)
RETURNS TABLE("OriginalPatientVisitID" integer, "NewPatientVisitID" integer)
LANGUAGE sql AS $$
WITH stored AS (
    INSERT INTO "PS"."PatientVisit" ("PracticeID", "PatientVisitID", "PatientID", "StaffID", "VisitDate", "Cancelled", "Location", "MDStatusCode", "BPRecordStatus", "Created", "Updated")
    SELECT "CreatePatientVisits"."PracticeID", s."PatientVisitID", s."PatientID", s."StaffID", s."VisitDate", s."Cancelled", s."Location", s."MDStatusCode", s."BPRecordStatus", s."Created", s."Updated"
    FROM (SELECT DISTINCT ON (r."PatientVisitID") r.*
          FROM jsonb_populate_recordset(NULL::"PS"."udtExtractPatientVisit", "CreatePatientVisits"."ImportTable") WITH ORDINALITY AS r
          ORDER BY r."PatientVisitID", r.ordinality DESC) AS s
    ON CONFLICT ("PracticeID", "PatientVisitID") DO UPDATE SET
            "PatientID" = EXCLUDED."PatientID",
            "StaffID" = EXCLUDED."StaffID",
            "VisitDate" = EXCLUDED."VisitDate",
            "Cancelled" = EXCLUDED."Cancelled",
            "Location" = EXCLUDED."Location",
            "MDStatusCode" = EXCLUDED."MDStatusCode",
            "BPRecordStatus" = EXCLUDED."BPRecordStatus",
            "Created" = EXCLUDED."Created",
            "Updated" = EXCLUDED."Updated"
    RETURNING "PatientVisitID", "ID"
)
SELECT stored."PatientVisitID", stored."ID" FROM stored;
$$;

CREATE OR REPLACE FUNCTION "API"."CreateAllergicReactions"("PracticeID" integer, "ImportTable" jsonb DEFAULT NULL)
RETURNS void
LANGUAGE sql AS $$
INSERT INTO "PS"."AllergicReaction" ("PracticeID", "PatientID", "AllergicReactionID", "StaffID", "AllergyType", "AllergicTo", "Reaction", "Severity", "MDStatusCode", "BPRecordStatus", "Created", "Updated")
SELECT "CreateAllergicReactions"."PracticeID", s."PatientID", s."AllergicReactionID", s."StaffID", s."AllergyType", s."AllergicTo", s."Reaction", s."Severity", s."MDStatusCode", s."BPRecordStatus", s."Created", s."Updated"
FROM (SELECT DISTINCT ON (r."AllergicReactionID") r.*
      FROM jsonb_populate_recordset(NULL::"PS"."udtExtractAllergicReaction", "CreateAllergicReactions"."ImportTable") WITH ORDINALITY AS r
      ORDER BY r."AllergicReactionID", r.ordinality DESC) AS s
ON CONFLICT ("PracticeID", "AllergicReactionID") DO UPDATE SET
        "PatientID" = EXCLUDED."PatientID",
        "StaffID" = EXCLUDED."StaffID",
        "AllergyType" = EXCLUDED."AllergyType",
        "AllergicTo" = EXCLUDED."AllergicTo",
        "Reaction" = EXCLUDED."Reaction",
        "Severity" = EXCLUDED."Severity",
        "MDStatusCode" = EXCLUDED."MDStatusCode",
        "BPRecordStatus" = EXCLUDED."BPRecordStatus",
        "Created" = EXCLUDED."Created",
        "Updated" = EXCLUDED."Updated";
$$;

CREATE OR REPLACE FUNCTION "API"."CreateAppointmentDates"("PracticeID" integer, "ImportTable" jsonb DEFAULT NULL)
RETURNS void
LANGUAGE sql AS $$
INSERT INTO "PS"."AppointmentDate" ("PracticeID", "AppointmentDateID", "PatientID", "StaffID", "AppointmentDate", "MDFlag", "BPAppointmentCode", "Location", "MDStatusCode", "BPRecordStatus", "Created", "Updated")
SELECT "CreateAppointmentDates"."PracticeID", s."AppointmentDateID", s."PatientID", s."StaffID", s."AppointmentDate", s."MDFlag", s."BPAppointmentCode", s."Location", s."MDStatusCode", s."BPRecordStatus", s."Created", s."Updated"
FROM (SELECT DISTINCT ON (r."AppointmentDateID") r.*
      FROM jsonb_populate_recordset(NULL::"PS"."udtExtractAppointmentDate", "CreateAppointmentDates"."ImportTable") WITH ORDINALITY AS r
      ORDER BY r."AppointmentDateID", r.ordinality DESC) AS s
ON CONFLICT ("PracticeID", "AppointmentDateID") DO UPDATE SET
        "PatientID" = EXCLUDED."PatientID",
        "StaffID" = EXCLUDED."StaffID",
        "AppointmentDate" = EXCLUDED."AppointmentDate",
        "MDFlag" = EXCLUDED."MDFlag",
        "BPAppointmentCode" = EXCLUDED."BPAppointmentCode",
        "Location" = EXCLUDED."Location",
        "MDStatusCode" = EXCLUDED."MDStatusCode",
        "BPRecordStatus" = EXCLUDED."BPRecordStatus",
        "Created" = EXCLUDED."Created",
        "Updated" = EXCLUDED."Updated";
$$;

CREATE OR REPLACE FUNCTION "API"."CreateClinicalHistories"("PracticeID" integer, "ImportTable" jsonb DEFAULT NULL)
RETURNS void
LANGUAGE sql AS $$
INSERT INTO "PS"."ClinicalHistory" ("PracticeID", "ClinicalHistoryID", "PatientID", "StaffID", "YearTranspired", "MDDocle", "BPTermID", "Reason", "ProvisionalDiagnosis", "MDActive", "BPStatusCode", "MDStatusCode", "BPRecordStatus", "Created", "Updated")
SELECT "CreateClinicalHistories"."PracticeID", s."ClinicalHistoryID", s."PatientID", s."StaffID", s."YearTranspired", s."MDDocle", s."BPTermID", s."Reason", s."ProvisionalDiagnosis", s."MDActive", s."BPStatusCode", s."MDStatusCode", s."BPRecordStatus", s."Created", s."Updated"
FROM (SELECT DISTINCT ON (r."ClinicalHistoryID") r.*
      FROM jsonb_populate_recordset(NULL::"PS"."udtExtractClinicalHistory", "CreateClinicalHistories"."ImportTable") WITH ORDINALITY AS r
      ORDER BY r."ClinicalHistoryID", r.ordinality DESC) AS s
ON CONFLICT ("PracticeID", "ClinicalHistoryID") DO UPDATE SET
        "PatientID" = EXCLUDED."PatientID",
        "StaffID" = EXCLUDED."StaffID",
        "YearTranspired" = EXCLUDED."YearTranspired",
        "MDDocle" = EXCLUDED."MDDocle",
        "BPTermID" = EXCLUDED."BPTermID",
        "Reason" = EXCLUDED."Reason",
        "ProvisionalDiagnosis" = EXCLUDED."ProvisionalDiagnosis",
        "MDActive" = EXCLUDED."MDActive",
        "BPStatusCode" = EXCLUDED."BPStatusCode",
        "MDStatusCode" = EXCLUDED."MDStatusCode",
        "BPRecordStatus" = EXCLUDED."BPRecordStatus",
        "Created" = EXCLUDED."Created",
        "Updated" = EXCLUDED."Updated";
$$;

CREATE OR REPLACE FUNCTION "API"."CreateConsultations"("PracticeID" integer, "ImportTable" jsonb DEFAULT NULL)
RETURNS void
LANGUAGE sql AS $$
INSERT INTO "PS"."Consultation" ("PracticeID", "ConsultationID", "PatientID", "StaffID", "MDStatusCode", "BPRecordStatus", "Date", "Created", "Updated")
SELECT "CreateConsultations"."PracticeID", s."ConsultationID", s."PatientID", s."StaffID", s."MDStatusCode", s."BPRecordStatus", s."Date", s."Created", s."Updated"
FROM (SELECT DISTINCT ON (r."ConsultationID") r.*
      FROM jsonb_populate_recordset(NULL::"PS"."udtExtractConsultation", "CreateConsultations"."ImportTable") WITH ORDINALITY AS r
      ORDER BY r."ConsultationID", r.ordinality DESC) AS s
ON CONFLICT ("PracticeID", "ConsultationID") DO UPDATE SET
        "PatientID" = EXCLUDED."PatientID",
        "StaffID" = EXCLUDED."StaffID",
        "MDStatusCode" = EXCLUDED."MDStatusCode",
        "BPRecordStatus" = EXCLUDED."BPRecordStatus",
        "Date" = EXCLUDED."Date",
        "Created" = EXCLUDED."Created",
        "Updated" = EXCLUDED."Updated";
$$;

CREATE OR REPLACE FUNCTION "API"."CreateDocuments"("PracticeID" integer, "ImportTable" jsonb DEFAULT NULL)
RETURNS void
LANGUAGE sql AS $$
INSERT INTO "PS"."Document" ("PracticeID", "PatientID", "DocumentID", "Category", "DateReceived", "MDStatusCode", "BPRecordStatus", "DocumentFrom", "MDNotation", "BPNotation", "CheckedByID", "CheckedDate", "Created", "Updated")
SELECT "CreateDocuments"."PracticeID", s."PatientID", s."DocumentID", s."Category", s."DateReceived", s."MDStatusCode", s."BPRecordStatus", s."DocumentFrom", s."MDNotation", s."BPNotation", s."CheckedByID", s."CheckedDate", s."Created", s."Updated"
FROM (SELECT DISTINCT ON (r."DocumentID") r.*
      FROM jsonb_populate_recordset(NULL::"PS"."udtExtractDocument", "CreateDocuments"."ImportTable") WITH ORDINALITY AS r
      ORDER BY r."DocumentID", r.ordinality DESC) AS s
ON CONFLICT ("PracticeID", "DocumentID") DO UPDATE SET
        "PatientID" = EXCLUDED."PatientID",
        "Category" = EXCLUDED."Category",
        "DateReceived" = EXCLUDED."DateReceived",
        "MDStatusCode" = EXCLUDED."MDStatusCode",
        "BPRecordStatus" = EXCLUDED."BPRecordStatus",
        "DocumentFrom" = EXCLUDED."DocumentFrom",
        "MDNotation" = EXCLUDED."MDNotation",
        "BPNotation" = EXCLUDED."BPNotation",
        "CheckedByID" = EXCLUDED."CheckedByID",
        "CheckedDate" = EXCLUDED."CheckedDate",
        "Created" = EXCLUDED."Created",
        "Updated" = EXCLUDED."Updated";
$$;

CREATE OR REPLACE FUNCTION "API"."CreateImmunisations"("PracticeID" integer, "ImportTable" jsonb DEFAULT NULL)
RETURNS void
LANGUAGE sql AS $$
INSERT INTO "PS"."Immunisation" ("PracticeID", "ImmunisationID", "PatientID", "StaffID", "ImmunisationDate", "VaccineName", "MDStatusCode", "BPRecordStatus", "Created", "Updated")
SELECT "CreateImmunisations"."PracticeID", s."ImmunisationID", s."PatientID", s."StaffID", s."ImmunisationDate", s."VaccineName", s."MDStatusCode", s."BPRecordStatus", s."Created", s."Updated"
FROM (SELECT DISTINCT ON (r."ImmunisationID") r.*
      FROM jsonb_populate_recordset(NULL::"PS"."udtExtractImmunisation", "CreateImmunisations"."ImportTable") WITH ORDINALITY AS r
      ORDER BY r."ImmunisationID", r.ordinality DESC) AS s
ON CONFLICT ("PracticeID", "ImmunisationID") DO UPDATE SET
        "PatientID" = EXCLUDED."PatientID",
        "StaffID" = EXCLUDED."StaffID",
        "ImmunisationDate" = EXCLUDED."ImmunisationDate",
        "VaccineName" = EXCLUDED."VaccineName",
        "MDStatusCode" = EXCLUDED."MDStatusCode",
        "BPRecordStatus" = EXCLUDED."BPRecordStatus",
        "Created" = EXCLUDED."Created",
        "Updated" = EXCLUDED."Updated";
$$;

CREATE OR REPLACE FUNCTION "API"."CreateMBSBilledRecords"("PracticeID" integer, "ImportTable" jsonb DEFAULT NULL)
RETURNS void
LANGUAGE sql AS $$
INSERT INTO "PS"."MBSBilledRecord" ("PracticeID", "MBSBilledRecordID", "PatientVisitID", "Date", "MBSItem", "Cancelled", "MDStatusCode", "BPRecordStatus", "Created", "Updated")
SELECT "CreateMBSBilledRecords"."PracticeID", s."MBSBilledRecordID", s."PatientVisitID", s."Date", s."MBSItem", s."Cancelled", s."MDStatusCode", s."BPRecordStatus", s."Created", s."Updated"
FROM (SELECT DISTINCT ON (r."MBSBilledRecordID") r.*
      FROM jsonb_populate_recordset(NULL::"PS"."udtExtractMBSBilledRecord", "CreateMBSBilledRecords"."ImportTable") WITH ORDINALITY AS r
      ORDER BY r."MBSBilledRecordID", r.ordinality DESC) AS s
ON CONFLICT ("PracticeID", "MBSBilledRecordID") DO UPDATE SET
        "PatientVisitID" = EXCLUDED."PatientVisitID",
        "Date" = EXCLUDED."Date",
        "MBSItem" = EXCLUDED."MBSItem",
        "Cancelled" = EXCLUDED."Cancelled",
        "MDStatusCode" = EXCLUDED."MDStatusCode",
        "BPRecordStatus" = EXCLUDED."BPRecordStatus",
        "Created" = EXCLUDED."Created",
        "Updated" = EXCLUDED."Updated";
$$;

CREATE OR REPLACE FUNCTION "API"."CreateMedications"("PracticeID" integer, "ImportTable" jsonb DEFAULT NULL)
RETURNS void
LANGUAGE sql AS $$
INSERT INTO "PS"."Medication" ("PracticeID", "MedicationID", "PatientID", "StaffID", "DrugNumber", "Dose", "Quantity", "Repeats", "FirstDate", "LastDate", "CeasedDate", "MDDrugStatus", "BPDrugStatus", "MDFrequency", "BPFrequency", "MDRoute", "BPRoute", "MDDocle", "BPTermID", "Reason", "MDStatusCode", "BPRecordStatus", "Created", "Updated")
SELECT "CreateMedications"."PracticeID", s."MedicationID", s."PatientID", s."StaffID", s."DrugNumber", s."Dose", s."Quantity", s."Repeats", s."FirstDate", s."LastDate", s."CeasedDate", s."MDDrugStatus", s."BPDrugStatus", s."MDFrequency", s."BPFrequency", s."MDRoute", s."BPRoute", s."MDDocle", s."BPTermID", s."Reason", s."MDStatusCode", s."BPRecordStatus", s."Created", s."Updated"
FROM (SELECT DISTINCT ON (r."MedicationID") r.*
      FROM jsonb_populate_recordset(NULL::"PS"."udtExtractMedication", "CreateMedications"."ImportTable") WITH ORDINALITY AS r
      ORDER BY r."MedicationID", r.ordinality DESC) AS s
ON CONFLICT ("PracticeID", "MedicationID") DO UPDATE SET
        "PatientID" = EXCLUDED."PatientID",
        "StaffID" = EXCLUDED."StaffID",
        "DrugNumber" = EXCLUDED."DrugNumber",
        "Dose" = EXCLUDED."Dose",
        "Quantity" = EXCLUDED."Quantity",
        "Repeats" = EXCLUDED."Repeats",
        "FirstDate" = EXCLUDED."FirstDate",
        "LastDate" = EXCLUDED."LastDate",
        "CeasedDate" = EXCLUDED."CeasedDate",
        "MDDrugStatus" = EXCLUDED."MDDrugStatus",
        "BPDrugStatus" = EXCLUDED."BPDrugStatus",
        "MDFrequency" = EXCLUDED."MDFrequency",
        "BPFrequency" = EXCLUDED."BPFrequency",
        "MDRoute" = EXCLUDED."MDRoute",
        "BPRoute" = EXCLUDED."BPRoute",
        "MDDocle" = EXCLUDED."MDDocle",
        "BPTermID" = EXCLUDED."BPTermID",
        "Reason" = EXCLUDED."Reason",
        "MDStatusCode" = EXCLUDED."MDStatusCode",
        "BPRecordStatus" = EXCLUDED."BPRecordStatus",
        "Created" = EXCLUDED."Created",
        "Updated" = EXCLUDED."Updated";
$$;

CREATE OR REPLACE FUNCTION "API"."CreateObservations"("PracticeID" integer, "ImportTable" jsonb DEFAULT NULL)
RETURNS void
LANGUAGE sql AS $$
INSERT INTO "PS"."Observation" ("PracticeID", "ObservationID", "PatientID", "StaffID", "Type", "Measurement", "Date", "MDAction", "MDStatusCode", "BPRecordStatus", "Created", "Updated")
SELECT "CreateObservations"."PracticeID", s."ObservationID", s."PatientID", s."StaffID", s."Type", s."Measurement", s."Date", s."MDAction", s."MDStatusCode", s."BPRecordStatus", s."Created", s."Updated"
FROM (SELECT DISTINCT ON (r."ObservationID") r.*
      FROM jsonb_populate_recordset(NULL::"PS"."udtExtractObservation", "CreateObservations"."ImportTable") WITH ORDINALITY AS r
      ORDER BY r."ObservationID", r.ordinality DESC) AS s
ON CONFLICT ("PracticeID", "ObservationID") DO UPDATE SET
        "PatientID" = EXCLUDED."PatientID",
        "StaffID" = EXCLUDED."StaffID",
        "Type" = EXCLUDED."Type",
        "Measurement" = EXCLUDED."Measurement",
        "Date" = EXCLUDED."Date",
        "MDAction" = EXCLUDED."MDAction",
        "MDStatusCode" = EXCLUDED."MDStatusCode",
        "BPRecordStatus" = EXCLUDED."BPRecordStatus",
        "Created" = EXCLUDED."Created",
        "Updated" = EXCLUDED."Updated";
$$;

CREATE OR REPLACE FUNCTION "API"."CreatePathologyResults"("PracticeID" integer, "ImportTable" jsonb DEFAULT NULL)
RETURNS void
LANGUAGE sql AS $$
INSERT INTO "PS"."PathologyResult" ("PracticeID", "PathologyResultID", "PathologyRequestID", "Date", "LOINC", "Resultname", "Result", "Units", "Range", "AbnormalFlag", "MDStatusCode", "BPRecordStatus", "Created", "Updated")
SELECT "CreatePathologyResults"."PracticeID", s."PathologyResultID", s."PathologyRequestID", s."Date", s."LOINC", s."Resultname", s."Result", s."Units", s."Range", s."AbnormalFlag", s."MDStatusCode", s."BPRecordStatus", s."Created", s."Updated"
FROM (SELECT DISTINCT ON (r."PathologyResultID") r.*
      FROM jsonb_populate_recordset(NULL::"PS"."udtExtractPathologyResult", "CreatePathologyResults"."ImportTable") WITH ORDINALITY AS r
      ORDER BY r."PathologyResultID", r.ordinality DESC) AS s
ON CONFLICT ("PracticeID", "PathologyResultID") DO UPDATE SET
        "PathologyRequestID" = EXCLUDED."PathologyRequestID",
        "Date" = EXCLUDED."Date",
        "LOINC" = EXCLUDED."LOINC",
        "Resultname" = EXCLUDED."Resultname",
        "Result" = EXCLUDED."Result",
        "Units" = EXCLUDED."Units",
        "Range" = EXCLUDED."Range",
        "AbnormalFlag" = EXCLUDED."AbnormalFlag",
        "MDStatusCode" = EXCLUDED."MDStatusCode",
        "BPRecordStatus" = EXCLUDED."BPRecordStatus",
        "Created" = EXCLUDED."Created",
        "Updated" = EXCLUDED."Updated";
$$;

CREATE OR REPLACE FUNCTION "API"."CreatePatientLifestyles"("PracticeID" integer, "ImportTable" jsonb DEFAULT NULL)
RETURNS void
LANGUAGE sql AS $$
INSERT INTO "PS"."PatientLifestyle" ("PracticeID", "PatientLifestyleID", "PatientID", "MDAllergyStatus", "BPAllergyStatus", "MDSmokingStatus", "BPSmokingStatus", "MDAlcoholStatus", "BPAlcoholStatus", "AuditC", "MDStatusCode", "BPRecordStatus", "LivesAlone", "RACF", "Created", "Updated")
SELECT "CreatePatientLifestyles"."PracticeID", s."PatientLifestyleID", s."PatientID", s."MDAllergyStatus", s."BPAllergyStatus", s."MDSmokingStatus", s."BPSmokingStatus", s."MDAlcoholStatus", s."BPAlcoholStatus", s."AuditC", s."MDStatusCode", s."BPRecordStatus", s."LivesAlone", s."RACF", s."Created", s."Updated"
FROM (SELECT DISTINCT ON (r."PatientLifestyleID") r.*
      FROM jsonb_populate_recordset(NULL::"PS"."udtExtractPatientLifestyle", "CreatePatientLifestyles"."ImportTable") WITH ORDINALITY AS r
      ORDER BY r."PatientLifestyleID", r.ordinality DESC) AS s
ON CONFLICT ("PracticeID", "PatientLifestyleID") DO UPDATE SET
        "PatientID" = EXCLUDED."PatientID",
        "MDAllergyStatus" = EXCLUDED."MDAllergyStatus",
        "BPAllergyStatus" = EXCLUDED."BPAllergyStatus",
        "MDSmokingStatus" = EXCLUDED."MDSmokingStatus",
        "BPSmokingStatus" = EXCLUDED."BPSmokingStatus",
        "MDAlcoholStatus" = EXCLUDED."MDAlcoholStatus",
        "BPAlcoholStatus" = EXCLUDED."BPAlcoholStatus",
        "AuditC" = EXCLUDED."AuditC",
        "MDStatusCode" = EXCLUDED."MDStatusCode",
        "BPRecordStatus" = EXCLUDED."BPRecordStatus",
        "LivesAlone" = EXCLUDED."LivesAlone",
        "RACF" = EXCLUDED."RACF",
        "Created" = EXCLUDED."Created",
        "Updated" = EXCLUDED."Updated";
$$;

CREATE OR REPLACE FUNCTION "API"."CreatePregnancies"("PracticeID" integer, "ImportTable" jsonb DEFAULT NULL)
RETURNS TABLE("OriginalPregnancyID" integer, "NewPregnancyID" integer)
LANGUAGE sql AS $$
WITH stored AS (
    INSERT INTO "PS"."Pregnancy" ("PracticeID", "PatientID", "PregnancyID", "EDC", "EDCUS", "LNMPDate", "EndDate", "MDStatusCode", "BPRecordStatus", "Created", "Updated")
    SELECT "CreatePregnancies"."PracticeID", s."PatientID", s."PregnancyID", s."EDC", s."EDCUS", s."LNMPDate", s."EndDate", s."MDStatusCode", s."BPRecordStatus", s."Created", s."Updated"
    FROM (SELECT DISTINCT ON (r."PregnancyID") r.*
          FROM jsonb_populate_recordset(NULL::"PS"."udtExtractPregnancy", "CreatePregnancies"."ImportTable") WITH ORDINALITY AS r
          ORDER BY r."PregnancyID", r.ordinality DESC) AS s
    ON CONFLICT ("PracticeID", "PregnancyID") DO UPDATE SET
            "PatientID" = EXCLUDED."PatientID",
            "EDC" = EXCLUDED."EDC",
            "EDCUS" = EXCLUDED."EDCUS",
            "LNMPDate" = EXCLUDED."LNMPDate",
            "EndDate" = EXCLUDED."EndDate",
            "MDStatusCode" = EXCLUDED."MDStatusCode",
            "BPRecordStatus" = EXCLUDED."BPRecordStatus",
            "Created" = EXCLUDED."Created",
            "Updated" = EXCLUDED."Updated"
    RETURNING "PregnancyID", "ID"
)
SELECT stored."PregnancyID", stored."ID" FROM stored;
$$;

CREATE OR REPLACE FUNCTION "API"."CreatePrescriptions"("PracticeID" integer, "ImportTable" jsonb DEFAULT NULL)
RETURNS void
LANGUAGE sql AS $$
INSERT INTO "PS"."Prescription" ("PracticeID", "PrescriptionID", "PatientID", "StaffID", "DrugNumber", "DrugName", "Strength", "Dose", "MDFrequency", "BPFrequency", "MDRoute", "BPRoute", "Quantity", "Repeats", "Date", "MDStatusCode", "BPRecordStatus", "Created", "Updated")
SELECT "CreatePrescriptions"."PracticeID", s."PrescriptionID", s."PatientID", s."StaffID", s."DrugNumber", s."DrugName", s."Strength", s."Dose", s."MDFrequency", s."BPFrequency", s."MDRoute", s."BPRoute", s."Quantity", s."Repeats", s."Date", s."MDStatusCode", s."BPRecordStatus", s."Created", s."Updated"
FROM (SELECT DISTINCT ON (r."PrescriptionID") r.*
      FROM jsonb_populate_recordset(NULL::"PS"."udtExtractPrescription", "CreatePrescriptions"."ImportTable") WITH ORDINALITY AS r
      ORDER BY r."PrescriptionID", r.ordinality DESC) AS s
ON CONFLICT ("PracticeID", "PrescriptionID") DO UPDATE SET
        "PatientID" = EXCLUDED."PatientID",
        "StaffID" = EXCLUDED."StaffID",
        "DrugNumber" = EXCLUDED."DrugNumber",
        "DrugName" = EXCLUDED."DrugName",
        "Strength" = EXCLUDED."Strength",
        "Dose" = EXCLUDED."Dose",
        "MDFrequency" = EXCLUDED."MDFrequency",
        "BPFrequency" = EXCLUDED."BPFrequency",
        "MDRoute" = EXCLUDED."MDRoute",
        "BPRoute" = EXCLUDED."BPRoute",
        "Quantity" = EXCLUDED."Quantity",
        "Repeats" = EXCLUDED."Repeats",
        "Date" = EXCLUDED."Date",
        "MDStatusCode" = EXCLUDED."MDStatusCode",
        "BPRecordStatus" = EXCLUDED."BPRecordStatus",
        "Created" = EXCLUDED."Created",
        "Updated" = EXCLUDED."Updated";
$$;

CREATE OR REPLACE FUNCTION "API"."CreateVisitReasons"("PracticeID" integer, "ImportTable" jsonb DEFAULT NULL)
RETURNS void
LANGUAGE sql AS $$
INSERT INTO "PS"."VisitReason" ("PracticeID", "PatientID", "VisitReasonID", "StaffID", "VisitDate", "MDDocle", "BPTermID", "Reason", "MDStatusCode", "BPRecordStatus", "Created", "Updated")
SELECT "CreateVisitReasons"."PracticeID", s."PatientID", s."VisitReasonID", s."StaffID", s."VisitDate", s."MDDocle", s."BPTermID", s."Reason", s."MDStatusCode", s."BPRecordStatus", s."Created", s."Updated"
FROM (SELECT DISTINCT ON (r."VisitReasonID") r.*
      FROM jsonb_populate_recordset(NULL::"PS"."udtExtractVisitReason", "CreateVisitReasons"."ImportTable") WITH ORDINALITY AS r
      ORDER BY r."VisitReasonID", r.ordinality DESC) AS s
ON CONFLICT ("PracticeID", "VisitReasonID") DO UPDATE SET
        "PatientID" = EXCLUDED."PatientID",
        "StaffID" = EXCLUDED."StaffID",
        "VisitDate" = EXCLUDED."VisitDate",
        "MDDocle" = EXCLUDED."MDDocle",
        "BPTermID" = EXCLUDED."BPTermID",
        "Reason" = EXCLUDED."Reason",
        "MDStatusCode" = EXCLUDED."MDStatusCode",
        "BPRecordStatus" = EXCLUDED."BPRecordStatus",
        "Created" = EXCLUDED."Created",
        "Updated" = EXCLUDED."Updated";
$$;

CREATE OR REPLACE FUNCTION "API"."CreatePapSmears"("PracticeID" integer, "ImportTable" jsonb DEFAULT NULL)
RETURNS void
LANGUAGE sql AS $$
INSERT INTO "PS"."PapSmear" ("PracticeID", "PatientID", "PapSmearID", "StaffID", "PapDate", "MDPapCode", "BPPapCode", "HPV", "EndOcx", "Created", "Updated", "OptOut")
SELECT "CreatePapSmears"."PracticeID", s."PatientID", s."PapSmearID", s."StaffID", s."PapDate", s."MDPapCode", s."BPPapCode", s."HPV", s."EndOcx", s."Created", s."Updated", s."OptOut"
FROM (SELECT DISTINCT ON (r."PapSmearID") r.*
      FROM jsonb_populate_recordset(NULL::"PS"."udtExtractPapSmear", "CreatePapSmears"."ImportTable") WITH ORDINALITY AS r
      ORDER BY r."PapSmearID", r.ordinality DESC) AS s
ON CONFLICT ("PracticeID", "PapSmearID") DO UPDATE SET
        "PatientID" = EXCLUDED."PatientID",
        "StaffID" = EXCLUDED."StaffID",
        "PapDate" = EXCLUDED."PapDate",
        "MDPapCode" = EXCLUDED."MDPapCode",
        "BPPapCode" = EXCLUDED."BPPapCode",
        "HPV" = EXCLUDED."HPV",
        "EndOcx" = EXCLUDED."EndOcx",
        "Created" = EXCLUDED."Created",
        "Updated" = EXCLUDED."Updated",
        "OptOut" = EXCLUDED."OptOut";
$$;

CREATE OR REPLACE FUNCTION "API"."CreateBirths"("PracticeID" integer, "ImportTable" jsonb DEFAULT NULL)
RETURNS void
LANGUAGE sql AS $$
INSERT INTO "PS"."Birth" ("PracticeID", "BirthID", "PatientID", "PregnancyID", "Weight", "MDStatusCode", "BPRecordStatus", "Created", "Updated")
SELECT "CreateBirths"."PracticeID", s."BirthID", s."PatientID", s."PregnancyID", s."Weight", s."MDStatusCode", s."BPRecordStatus", s."Created", s."Updated"
FROM (SELECT DISTINCT ON (r."BirthID") r.*
      FROM jsonb_populate_recordset(NULL::"PS"."udtExtractBirth", "CreateBirths"."ImportTable") WITH ORDINALITY AS r
      ORDER BY r."BirthID", r.ordinality DESC) AS s
ON CONFLICT ("PracticeID", "BirthID") DO UPDATE SET
        "PatientID" = EXCLUDED."PatientID",
        "PregnancyID" = EXCLUDED."PregnancyID",
        "Weight" = EXCLUDED."Weight",
        "MDStatusCode" = EXCLUDED."MDStatusCode",
        "BPRecordStatus" = EXCLUDED."BPRecordStatus",
        "Created" = EXCLUDED."Created",
        "Updated" = EXCLUDED."Updated";
$$;
-- ---------------------------------------------------------------------------------------------
-- Record counts per practice and type: the counts the extractor reported at the start
-- ([API].[CreatePracticeRecordCounts]) and the number stored here ([API].[UpdatePracticeRecordCount]).
-- ---------------------------------------------------------------------------------------------
CREATE TABLE IF NOT EXISTS "API"."PracticeRecordCount" (
    "PracticeID"         integer NOT NULL,
    "ExtractionTableID"  integer NOT NULL,
    "InitialRecordCount" integer,
    "CurrentRecordCount" integer NOT NULL DEFAULT 0,
    "UpdatedDate"        timestamp NOT NULL DEFAULT now(),
    PRIMARY KEY ("PracticeID", "ExtractionTableID")
);

-- EXEC [API].[CreatePracticeRecordCounts] @PracticeID, @PatientCount, @StaffCount, ... @BirthCount
-- (19 counts; there is none for appointment dates).
CREATE OR REPLACE FUNCTION "API"."CreatePracticeRecordCounts"(
    "PracticeID" integer,
    "PatientCount" integer,
    "StaffCount" integer,
    "PathologyRequestCount" integer,
    "PatientVisitCount" integer,
    "AllergicReactionCount" integer,
    "ClinicalHistoryCount" integer,
    "ConsultationCount" integer,
    "DocumentCount" integer,
    "ImmunisationCount" integer,
    "MBSBilledRecordCount" integer,
    "MedicationCount" integer,
    "ObservationCount" integer,
    "PathologyResultCount" integer,
    "PatientLifestyleCount" integer,
    "PregnancyCount" integer,
    "PrescriptionCount" integer,
    "VisitReasonCount" integer,
    "PapSmearCount" integer,
    "BirthCount" integer)
RETURNS void
LANGUAGE sql AS $$
INSERT INTO "API"."PracticeRecordCount" ("PracticeID", "ExtractionTableID", "InitialRecordCount", "UpdatedDate")
SELECT "CreatePracticeRecordCounts"."PracticeID", c."ExtractionTableID", c."RecordCount", now()
FROM (VALUES
    (1,  "CreatePracticeRecordCounts"."PatientCount"),
    (2,  "CreatePracticeRecordCounts"."StaffCount"),
    (3,  "CreatePracticeRecordCounts"."PathologyRequestCount"),
    (4,  "CreatePracticeRecordCounts"."PatientVisitCount"),
    (5,  "CreatePracticeRecordCounts"."AllergicReactionCount"),
    (7,  "CreatePracticeRecordCounts"."ClinicalHistoryCount"),
    (8,  "CreatePracticeRecordCounts"."ConsultationCount"),
    (9,  "CreatePracticeRecordCounts"."DocumentCount"),
    (10, "CreatePracticeRecordCounts"."ImmunisationCount"),
    (11, "CreatePracticeRecordCounts"."MBSBilledRecordCount"),
    (12, "CreatePracticeRecordCounts"."MedicationCount"),
    (13, "CreatePracticeRecordCounts"."ObservationCount"),
    (14, "CreatePracticeRecordCounts"."PathologyResultCount"),
    (15, "CreatePracticeRecordCounts"."PatientLifestyleCount"),
    (16, "CreatePracticeRecordCounts"."PregnancyCount"),
    (17, "CreatePracticeRecordCounts"."PrescriptionCount"),
    (18, "CreatePracticeRecordCounts"."VisitReasonCount"),
    (19, "CreatePracticeRecordCounts"."PapSmearCount"),
    (20, "CreatePracticeRecordCounts"."BirthCount")) AS c ("ExtractionTableID", "RecordCount")
ON CONFLICT ("PracticeID", "ExtractionTableID") DO UPDATE SET
    "InitialRecordCount" = EXCLUDED."InitialRecordCount",
    "UpdatedDate" = EXCLUDED."UpdatedDate";
$$;

-- EXEC [API].[UpdatePracticeRecordCount] @PracticeID, @ExtractionTableID: stores how many records
-- of that type the practice now has here.
CREATE OR REPLACE FUNCTION "API"."UpdatePracticeRecordCount"("PracticeID" integer, "ExtractionTableID" integer)
RETURNS void
LANGUAGE sql AS $$
INSERT INTO "API"."PracticeRecordCount" ("PracticeID", "ExtractionTableID", "CurrentRecordCount", "UpdatedDate")
SELECT "UpdatePracticeRecordCount"."PracticeID",
       "UpdatePracticeRecordCount"."ExtractionTableID",
       (SELECT count(*)
        FROM "PS"."vwExtractedRecord" e
        WHERE e."PracticeID" = "UpdatePracticeRecordCount"."PracticeID"
          AND e."ExtractionTableID" = "UpdatePracticeRecordCount"."ExtractionTableID"),
       now()
ON CONFLICT ("PracticeID", "ExtractionTableID") DO UPDATE SET
    "CurrentRecordCount" = EXCLUDED."CurrentRecordCount",
    "UpdatedDate" = EXCLUDED."UpdatedDate";
$$;

-- EXEC [API].[GetMaximumIDForTableByPractice] @PracticeID, @ExtractionTableID, @MaxID OUT: the
-- highest extracted (original) ID stored for the practice and type, 0 when there is none (the
-- code int.Parses the output value).
CREATE OR REPLACE FUNCTION "API"."GetMaximumIDForTableByPractice"("PracticeID" integer, "ExtractionTableID" integer, OUT "MaxID" integer)
LANGUAGE sql AS $$
SELECT coalesce(max(e."OriginalID"), 0)
FROM "PS"."vwExtractedRecord" e
WHERE e."PracticeID" = "GetMaximumIDForTableByPractice"."PracticeID"
  AND e."ExtractionTableID" = "GetMaximumIDForTableByPractice"."ExtractionTableID";
$$;

-- EXEC [API].[UpdatePracticeDetails] @PracticeID, @MaxPatientID: called on every ingestion, so it
-- also records the time of the practice's last extraction.
CREATE OR REPLACE FUNCTION "API"."UpdatePracticeDetails"("PracticeID" integer, "MaxPatientID" integer)
RETURNS void
LANGUAGE sql AS $$
UPDATE "dbo"."Practice"
SET "MaxPatientID" = "UpdatePracticeDetails"."MaxPatientID",
    "LastRun" = now()
WHERE "PracticeID" = "UpdatePracticeDetails"."PracticeID";
$$;

-- ---------------------------------------------------------------------------------------------
-- Consent: EXEC [API].[SetPatientOptOutStatus] @EID, @PracticeID, @Status, @PracticeSoftware.
-- Ingestion calls it once per imported patient with @PracticeSoftware = 1 (the practice
-- software's flag, PS.Patient.PracticeSoftwareOptOut); the web client / RDTS call it with
-- @PracticeSoftware = 0 (PS.Patient.OptOut). Keeping the two apart means an extraction does not
-- undo an opt-out made through the web client.
-- ---------------------------------------------------------------------------------------------
CREATE OR REPLACE FUNCTION "API"."SetPatientOptOutStatus"("EID" varchar, "PracticeID" integer, "Status" boolean, "PracticeSoftware" boolean)
RETURNS void
LANGUAGE sql AS $$
UPDATE "PS"."Patient"
SET "OptOut" = CASE WHEN "SetPatientOptOutStatus"."PracticeSoftware" THEN "OptOut" ELSE "SetPatientOptOutStatus"."Status" END,
    "PracticeSoftwareOptOut" = CASE WHEN "SetPatientOptOutStatus"."PracticeSoftware" THEN "SetPatientOptOutStatus"."Status" ELSE "PracticeSoftwareOptOut" END
WHERE "PracticeID" = "SetPatientOptOutStatus"."PracticeID"
  AND "EID" = "SetPatientOptOutStatus"."EID";
$$;

-- ---------------------------------------------------------------------------------------------
-- Extraction audit: timings per record type and one payload row per ingested batch.
-- Durations arrive as SqlDbType.Time (C# TimeSpan); the parameters are interval, which accepts
-- a time value too, and are stored as time.
-- ---------------------------------------------------------------------------------------------
CREATE TABLE IF NOT EXISTS "AUDIT"."PracticeExtractionTiming" (
    "ID"                serial PRIMARY KEY,
    "PracticeID"        integer NOT NULL,
    "ExtractionTableID" integer NOT NULL,
    "NumberOfRecords"   integer NOT NULL,
    "TimeTaken"         time NOT NULL,
    "CreatedDate"       timestamp NOT NULL DEFAULT now()
);

-- EXEC [Audit].[CreatePracticeExtractionTiming] @PracticeID, @ExtractionTableID, @NumberOfRecords, @TimeTaken
CREATE OR REPLACE FUNCTION "AUDIT"."CreatePracticeExtractionTiming"("PracticeID" integer, "ExtractionTableID" integer, "NumberOfRecords" integer, "TimeTaken" interval)
RETURNS void
LANGUAGE sql AS $$
INSERT INTO "AUDIT"."PracticeExtractionTiming" ("PracticeID", "ExtractionTableID", "NumberOfRecords", "TimeTaken")
VALUES ("CreatePracticeExtractionTiming"."PracticeID",
        "CreatePracticeExtractionTiming"."ExtractionTableID",
        "CreatePracticeExtractionTiming"."NumberOfRecords",
        "CreatePracticeExtractionTiming"."TimeTaken");
$$;

-- PayloadJson is '' unless the practice has AuditExtract set; Errors is the extractor's errors
-- joined by ','.
CREATE TABLE IF NOT EXISTS "AUDIT"."PracticeExtractionPayload" (
    "ID"                          serial PRIMARY KEY,
    "PracticeID"                  integer NOT NULL,
    "ExtractionDate"              timestamp NOT NULL DEFAULT now(),
    "PayloadJson"                 text,
    "Errors"                      text,
    "ExtractPollingPeriod"        integer,
    "ExtractRecordCount"          integer,
    "LocalDatabaseProcessingTime" time,
    "ExtractionProcessingTime"    time,
    "CompressionTime"             time,
    "TransferTime"                time,
    "DecompressionTime"           time,
    "NumberOfRecordsExtracted"    integer,
    "ProcessingTime"              time,
    "APITotalTime"                time,
    "NumberOfRecordsProcessed"    integer,
    "CompressedSize"              integer,
    "UnCompressedSize"            integer
);

-- EXEC [Audit].[CreatePracticeExtractionPayload] @PracticeID, @PayloadJson, @Errors,
-- @ExtractPollingPeriod, @ExtractRecordCount, @LocalDatabaseProcessingTime, @ExtractionProcessingTime,
-- @CompressionTime, @TransferTime, @DecompressionTime, @NumberOfRecordsExtracted, @ProcessingTime,
-- @APITotalTime, @NumberOfRecordsProcessed, @CompressedSize, @UnCompressedSize
CREATE OR REPLACE FUNCTION "AUDIT"."CreatePracticeExtractionPayload"(
    "PracticeID" integer,
    "PayloadJson" text,
    "Errors" text,
    "ExtractPollingPeriod" integer,
    "ExtractRecordCount" integer,
    "LocalDatabaseProcessingTime" interval,
    "ExtractionProcessingTime" interval,
    "CompressionTime" interval,
    "TransferTime" interval,
    "DecompressionTime" interval,
    "NumberOfRecordsExtracted" integer,
    "ProcessingTime" interval,
    "APITotalTime" interval,
    "NumberOfRecordsProcessed" integer,
    "CompressedSize" integer,
    "UnCompressedSize" integer)
RETURNS void
LANGUAGE sql AS $$
INSERT INTO "AUDIT"."PracticeExtractionPayload" (
    "PracticeID", "PayloadJson", "Errors", "ExtractPollingPeriod", "ExtractRecordCount",
    "LocalDatabaseProcessingTime", "ExtractionProcessingTime", "CompressionTime", "TransferTime",
    "DecompressionTime", "NumberOfRecordsExtracted", "ProcessingTime", "APITotalTime",
    "NumberOfRecordsProcessed", "CompressedSize", "UnCompressedSize")
VALUES (
    "CreatePracticeExtractionPayload"."PracticeID",
    "CreatePracticeExtractionPayload"."PayloadJson",
    "CreatePracticeExtractionPayload"."Errors",
    "CreatePracticeExtractionPayload"."ExtractPollingPeriod",
    "CreatePracticeExtractionPayload"."ExtractRecordCount",
    "CreatePracticeExtractionPayload"."LocalDatabaseProcessingTime",
    "CreatePracticeExtractionPayload"."ExtractionProcessingTime",
    "CreatePracticeExtractionPayload"."CompressionTime",
    "CreatePracticeExtractionPayload"."TransferTime",
    "CreatePracticeExtractionPayload"."DecompressionTime",
    "CreatePracticeExtractionPayload"."NumberOfRecordsExtracted",
    "CreatePracticeExtractionPayload"."ProcessingTime",
    "CreatePracticeExtractionPayload"."APITotalTime",
    "CreatePracticeExtractionPayload"."NumberOfRecordsProcessed",
    "CreatePracticeExtractionPayload"."CompressedSize",
    "CreatePracticeExtractionPayload"."UnCompressedSize");
$$;

-- ---------------------------------------------------------------------------------------------
-- Risk grouping (ACG) trigger: patients whose medications, visit reasons or clinical histories
-- changed, waiting for the next ACG run. One row per practice and patient.
-- ---------------------------------------------------------------------------------------------
CREATE TABLE IF NOT EXISTS "API"."ACGTriggerDetail" (
    "ID"          serial PRIMARY KEY,
    "PracticeID"  integer NOT NULL,
    "PatientID"   integer NOT NULL,
    "CreatedDate" timestamp NOT NULL DEFAULT now(),
    UNIQUE ("PracticeID", "PatientID")
);

-- API.CreateACGTriggerPatientRecords (CommandType.StoredProcedure): @PracticeID, @PatientIDs PS.udtPatientID.
CREATE OR REPLACE FUNCTION "API"."CreateACGTriggerPatientRecords"("PracticeID" integer, "PatientIDs" jsonb)
RETURNS void
LANGUAGE sql AS $$
INSERT INTO "API"."ACGTriggerDetail" ("PracticeID", "PatientID")
SELECT DISTINCT "CreateACGTriggerPatientRecords"."PracticeID", r."PatientID"
FROM jsonb_populate_recordset(NULL::"PS"."udtPatientID", "CreateACGTriggerPatientRecords"."PatientIDs") AS r
ON CONFLICT ("PracticeID", "PatientID") DO NOTHING;
$$;

-- ---------------------------------------------------------------------------------------------
-- Per-practice deletes
-- ---------------------------------------------------------------------------------------------

-- [API].[DeleteAppointmentDatesForPractice] (CommandType.StoredProcedure): @PracticeID.
CREATE OR REPLACE FUNCTION "API"."DeleteAppointmentDatesForPractice"("PracticeID" integer)
RETURNS void
LANGUAGE sql AS $$
DELETE FROM "PS"."AppointmentDate"
WHERE "PracticeID" = "DeleteAppointmentDatesForPractice"."PracticeID";
$$;

-- EXEC [AUDIT].[DeleteMBSBilledForPractice] @PracticeID, read by SqlQuery<int>: one int column,
-- the number of MBS billed records deleted.
CREATE OR REPLACE FUNCTION "AUDIT"."DeleteMBSBilledForPractice"("PracticeID" integer)
RETURNS TABLE("RecordsDeleted" integer)
LANGUAGE sql AS $$
WITH deleted AS (
    DELETE FROM "PS"."MBSBilledRecord"
    WHERE "PracticeID" = "DeleteMBSBilledForPractice"."PracticeID"
    RETURNING 1
)
SELECT count(*)::integer FROM deleted;
$$;
