-- Stand-in schema of the third-party Medical Director practice database (database "MedicalDirector").
-- Only the tables, views and columns that the library's entities map
-- (src/MedicalDirector/Entities/Data.cs, registered in MedicalDirectorContext.OnModelCreating),
-- named as their [Table] attributes give them. The two views (uvw_SA_Azdex,
-- uvw_AR_PractitionerDetails) are plain tables here. Keys are plain integers: tests and the
-- example insert their own rows.

CREATE SCHEMA IF NOT EXISTS "dbo";

-- PractitionerDetails (a view in the real database)
CREATE TABLE "dbo"."uvw_AR_PractitionerDetails" (
    "RESOURCE_ID" integer PRIMARY KEY,
    "NAME" varchar(50),
    "status" text
);

-- Patient
CREATE TABLE "dbo"."CM_PATIENT" (
    "PATIENT_ID" integer PRIMARY KEY,
    "CITY" varchar(60),
    "DOB" timestamp,
    "FIRST_NAME" varchar(40),
    "GENDER_CODE" varchar(1) NOT NULL,
    "ATSI" smallint NOT NULL,
    "KNOWN_AS" varchar(40),
    "MIDDLE_NAME" varchar(40),
    "PHONE_HOME" varchar(17),
    "PHONE_MOBILE" varchar(17),
    "PHONE_WORK" varchar(17),
    "POSTCODE" varchar(20),
    "STATUS_CODE" varchar(1) NOT NULL,
    "STREET_LINE_1" varchar(50),
    "STREET_LINE_2" varchar(50),
    "STREET_LINE_3" varchar(50),
    "SURNAME" varchar(40),
    "TITLE" varchar(10),
    "Stamp_DateTime" timestamp NOT NULL
);

-- PatientEmail (reached through Patient.Emails)
CREATE TABLE "dbo"."CM_PATIENT_EMAIL" (
    "PATIENT_EMAIL_ID" integer PRIMARY KEY,
    "EMAIL_ADDRESS" varchar(125),
    "PATIENT_ID" integer NOT NULL,
    "STAMP_CREATED_DATETIME" timestamp NOT NULL
);

-- Staff
CREATE TABLE "dbo"."CM_RESOURCE" (
    "RESOURCE_ID" integer PRIMARY KEY,
    "MD_STATUS" varchar(1) NOT NULL,
    "NAME" varchar(50) NOT NULL,
    "RESOURCE_CODE" varchar(1) NOT NULL,
    "RESOURCE_TYPE" varchar(40),
    "Stamp_DateTime" timestamp NOT NULL
);

-- Medication
CREATE TABLE "dbo"."MD_RX" (
    "RX_ID" integer PRIMARY KEY,
    "DRUG_NO" integer NOT NULL,
    "DOSE" varchar(10),
    "FREQUENCY" varchar(10),
    "PATIENT_ID" integer NOT NULL,
    "QUANTITY" varchar(15),
    "STAMP_USER_ID" integer NOT NULL,
    "Stamp_Created_DateTime" timestamp NOT NULL,
    "Stamp_DateTime" timestamp NOT NULL,
    "Ceased_Date" timestamp
);

-- Azdex (a view in the real database; reached through Medication.Drug and the Drugs query)
CREATE TABLE "dbo"."uvw_SA_Azdex" (
    "DRUG_NO" integer PRIMARY KEY,
    "GENINT" varchar(250),
    "TRADE_NAME" varchar(69)
);

-- VisitReason
CREATE TABLE "dbo"."MD_Diagnosis" (
    "Diagnosis_ID" integer PRIMARY KEY,
    "Patient_ID" integer NOT NULL,
    "Stamp_Created_DateTime" timestamp NOT NULL,
    "Stamp_DateTime" timestamp NOT NULL
);

-- Document (its created column is Stamp_Created_Date)
CREATE TABLE "dbo"."MD_Document" (
    "Document_ID" integer PRIMARY KEY,
    "Patient_ID" integer NOT NULL,
    "Stamp_DateTime" timestamp NOT NULL,
    "Stamp_Created_Date" timestamp NOT NULL
);

-- ClinicalHistory
CREATE TABLE "dbo"."MD_History" (
    "History_ID" integer PRIMARY KEY,
    "Patient_ID" integer NOT NULL,
    "Stamp_Created_DateTime" timestamp NOT NULL,
    "Stamp_DateTime" timestamp NOT NULL
);

-- Immunisation
CREATE TABLE "dbo"."MD_Immunisation" (
    "Immunisation_ID" integer PRIMARY KEY,
    "Patient_ID" integer NOT NULL,
    "Stamp_Created_DateTime" timestamp NOT NULL,
    "Stamp_DateTime" timestamp NOT NULL
);

-- Observation
CREATE TABLE "dbo"."MD_MEASURE" (
    "Measure_ID" integer PRIMARY KEY,
    "Patient_ID" integer NOT NULL,
    "Stamp_Created_DateTime" timestamp NOT NULL,
    "Stamp_DateTime" timestamp NOT NULL
);

-- Consultation
CREATE TABLE "dbo"."MD_Progress" (
    "PROGRESS_ID" integer PRIMARY KEY,
    "PATIENT_ID" integer NOT NULL,
    "RESOURCE_ID" integer,
    "STAMP_DATETIME" timestamp NOT NULL,
    "STAMP_CREATED_DATETIME" timestamp NOT NULL
);

-- PathologyRequest
CREATE TABLE "dbo"."MD_Pathology" (
    "Pathology_ID" integer PRIMARY KEY,
    "Patient_ID" integer,
    "Stamp_Created_DateTime" timestamp NOT NULL,
    "Stamp_DateTime" timestamp NOT NULL
);

-- PathologyResult
CREATE TABLE "dbo"."MD_Pathology_Atom" (
    "Pathology_Atom_ID" integer PRIMARY KEY,
    "Pathology_ID" integer NOT NULL,
    "Stamp_DateTime" timestamp NOT NULL,
    "Stamp_Created_DateTime" timestamp NOT NULL
);

-- SmokingAlcoholRecord
CREATE TABLE "dbo"."MD_Patient_Clinical" (
    "Patient_Clinical_ID" integer PRIMARY KEY,
    "Patient_ID" integer NOT NULL,
    "Stamp_Created_DateTime" timestamp NOT NULL,
    "Stamp_DateTime" timestamp NOT NULL
);

-- Pregnancy
CREATE TABLE "dbo"."MD_Pregnancy" (
    "Pregnancy_ID" integer PRIMARY KEY,
    "Patient_ID" integer NOT NULL,
    "Stamp_DateTime" timestamp NOT NULL,
    "Stamp_Created_DateTime" timestamp NOT NULL
);

-- Prescription
CREATE TABLE "dbo"."MD_Prescription" (
    "Prescription_ID" integer PRIMARY KEY,
    "Patient_ID" integer NOT NULL,
    "Stamp_DateTime" timestamp NOT NULL,
    "Stamp_Created_DateTime" timestamp NOT NULL
);

-- AllergicReactionRecord
CREATE TABLE "dbo"."MD_Reaction" (
    "Reaction_ID" integer PRIMARY KEY,
    "Patient_ID" integer NOT NULL,
    "Stamp_DateTime" timestamp NOT NULL,
    "Stamp_Created_DateTime" timestamp NOT NULL
);

-- AppointmentDate
CREATE TABLE "dbo"."APPT" (
    "APPTID" integer PRIMARY KEY,
    "PatientID" integer NOT NULL,
    "When" timestamp NOT NULL
);

-- MBSBilled
CREATE TABLE "dbo"."Service" (
    "ServRecID" integer PRIMARY KEY,
    "VisitRecordID" integer NOT NULL,
    "DTS" timestamp NOT NULL
);

-- PatientVisit
CREATE TABLE "dbo"."Visit" (
    "VisitRecordID" integer PRIMARY KEY,
    "PatientNo" integer NOT NULL,
    "VisitDate" timestamp NOT NULL
);

-- PapSmear
CREATE TABLE "dbo"."MD_Pap_Smear" (
    "Pap_Smear_ID" integer PRIMARY KEY,
    "Patient_ID" integer NOT NULL,
    "Stamp_Created_DateTime" timestamp NOT NULL,
    "Stamp_DateTime" timestamp NOT NULL
);

-- Birth
CREATE TABLE "dbo"."MD_Pregnancy_Outcome" (
    "Pregnancy_Outcome_ID" integer PRIMARY KEY,
    "Child_ID" integer NOT NULL,
    "Stamp_Created_DateTime" timestamp NOT NULL,
    "Stamp_DateTime" timestamp NOT NULL
);

-- UpdownConfig
CREATE TABLE "dbo"."MD_UPDOWN_CONFIG" (
    "CONFIG_ID" integer PRIMARY KEY,
    "DESCRIPTION" varchar(50),
    "ENABLED" varchar(1),
    "IMPORT_DIRECTORY" varchar(100),
    "MACHINE_RESOURCE_ID" integer NOT NULL,
    "UPLOAD_DIRECTORY" varchar(100)
);

-- CM_OPTION (GetVersionAsync reads OPTION_VALUE where RESOURCE_ID is null, SECTION_NAME 'PS',
-- OPTION_NAME 'MinCompatSuiteVersion')
CREATE TABLE "dbo"."CM_OPTION" (
    "OPTION_ID" integer PRIMARY KEY,
    "OPTION_NAME" varchar(250),
    "OPTION_VALUE" varchar(4096),
    "RESOURCE_ID" integer,
    "SECTION_NAME" varchar(15),
    "STAMP_CREATED_DATETIME" timestamp NOT NULL,
    "STAMP_DATETIME" timestamp NOT NULL
);
