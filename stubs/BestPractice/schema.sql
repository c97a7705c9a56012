-- Stand-in schema of the third-party Best Practice practice database (database "BestPractice").
-- Only the tables and columns that the library's entities map (src/BestPractice/Entities,
-- registered in BestPracticeContext.OnModelCreating), named as their [Table] attributes and EF6
-- conventions give them. Keys are plain integers: tests and the example insert their own rows.

CREATE SCHEMA IF NOT EXISTS "dbo";

-- PractitionerDetails
CREATE TABLE "dbo"."USERS" (
    "USERID" integer PRIMARY KEY,
    "FirstName" varchar(30),
    "GROUPCODE" integer NOT NULL,
    "Surname" varchar(100),
    "RecordStatus" integer NOT NULL,
    "Updated" timestamp
);

-- Patient
CREATE TABLE "dbo"."Patients" (
    "InternalID" integer PRIMARY KEY,
    "Updated" timestamp,
    "PatientStatus" integer NOT NULL,
    "SexCode" integer NOT NULL,
    "Surname" text,
    "MobilePhone" text,
    "HomePhone" text,
    "FirstName" text,
    "DOB" timestamp
);

-- PatientEmail (reached through Patient.Emails)
CREATE TABLE "dbo"."Email" (
    "RecordID" integer PRIMARY KEY,
    "Email" varchar(250),
    "InternalID" integer NOT NULL,
    "Created" timestamp NOT NULL
);

-- Medication
CREATE TABLE "dbo"."CurrentRX" (
    "RecordID" integer PRIMARY KEY,
    "ProductID" integer NOT NULL,
    "DrugName" text,
    "InternalID" integer NOT NULL,
    "CreatedBy" integer NOT NULL,
    "DELETIONDATE" timestamp,
    "Updated" timestamp NOT NULL,
    "Frequency" integer NOT NULL,
    "Created" timestamp NOT NULL,
    "Dose" text,
    "Quantity" integer NOT NULL
);

-- VisitReason
CREATE TABLE "dbo"."VisitReason" (
    "RecordID" integer PRIMARY KEY,
    "InternalID" integer NOT NULL,
    "Updated" timestamp NOT NULL,
    "Created" timestamp NOT NULL
);

-- Document
CREATE TABLE "dbo"."CORRESPONDENCEIN" (
    "DocumentID" integer PRIMARY KEY,
    "Created" timestamp NOT NULL,
    "InternalID" integer NOT NULL,
    "Updated" timestamp NOT NULL
);

-- ClinicalHistory
CREATE TABLE "dbo"."PastHistory" (
    "RecordID" integer PRIMARY KEY,
    "InternalID" integer NOT NULL,
    "Updated" timestamp NOT NULL,
    "Created" timestamp NOT NULL
);

-- Immunisation
CREATE TABLE "dbo"."Immunisations" (
    "RecordID" integer PRIMARY KEY,
    "InternalID" integer NOT NULL,
    "Updated" timestamp NOT NULL,
    "Created" timestamp NOT NULL
);

-- Observation
CREATE TABLE "dbo"."Observations" (
    "RecordID" integer PRIMARY KEY,
    "InternalID" integer NOT NULL,
    "Updated" timestamp NOT NULL,
    "Created" timestamp NOT NULL
);

-- Consultation
CREATE TABLE "dbo"."Visits" (
    "VisitID" integer PRIMARY KEY,
    "InternalID" integer NOT NULL,
    "USERID" integer NOT NULL,
    "Updated" timestamp,
    "Created" timestamp NOT NULL
);

-- PathologyRequest
CREATE TABLE "dbo"."Investigations" (
    "ReportID" integer PRIMARY KEY,
    "InternalID" integer NOT NULL,
    "Updated" timestamp NOT NULL,
    "Created" timestamp NOT NULL
);

-- PathologyResult
CREATE TABLE "dbo"."ReportValues" (
    "RecordID" integer PRIMARY KEY,
    "ReportID" integer NOT NULL,
    "Updated" timestamp NOT NULL,
    "Created" timestamp NOT NULL
);

-- SmokingAlcoholRecord (keyed on the patient's InternalID)
CREATE TABLE "dbo"."Clinical" (
    "InternalID" integer PRIMARY KEY,
    "Created" timestamp NOT NULL,
    "Updated" timestamp NOT NULL
);

-- Pregnancy
CREATE TABLE "dbo"."Pregnancies" (
    "PregnancyID" integer PRIMARY KEY,
    "InternalID" integer NOT NULL,
    "Updated" timestamp NOT NULL,
    "Created" timestamp NOT NULL
);

-- Prescription
CREATE TABLE "dbo"."ScriptItems" (
    "RecordID" integer PRIMARY KEY,
    "InternalID" integer NOT NULL,
    "Updated" timestamp NOT NULL,
    "Created" timestamp NOT NULL
);

-- AllergicReactionRecord
CREATE TABLE "dbo"."Reactions" (
    "RecordID" integer PRIMARY KEY,
    "InternalID" integer NOT NULL,
    "Updated" timestamp NOT NULL,
    "Created" timestamp NOT NULL
);

-- AppointmentDateRecord
CREATE TABLE "dbo"."Appointments" (
    "RecordID" integer PRIMARY KEY,
    "InternalID" integer NOT NULL,
    "Updated" timestamp NOT NULL,
    "AppointmentDate" timestamp NOT NULL,
    "AppointmentTime" integer NOT NULL
);

-- MBSBilled
CREATE TABLE "dbo"."Services" (
    "ServiceID" integer PRIMARY KEY,
    "InvoiceID" integer NOT NULL,
    "Updated" timestamp NOT NULL,
    "Created" timestamp NOT NULL
);

-- PatientVisit
CREATE TABLE "dbo"."Invoices" (
    "InvoiceID" integer PRIMARY KEY,
    "InternalID" integer NOT NULL,
    "Updated" timestamp NOT NULL,
    "Created" timestamp NOT NULL
);

-- PapSmear
CREATE TABLE "dbo"."PapSmears" (
    "RecordID" integer PRIMARY KEY,
    "InternalID" integer NOT NULL,
    "Updated" timestamp NOT NULL,
    "Created" timestamp NOT NULL
);

-- Birth
CREATE TABLE "dbo"."Births" (
    "RecordID" integer PRIMARY KEY,
    "Child_ID" integer NOT NULL,
    "Updated" timestamp NOT NULL,
    "Created" timestamp NOT NULL
);

-- MessagingPath
CREATE TABLE "dbo"."MessagingPath" (
    "RecordID" integer PRIMARY KEY,
    "Updated" timestamp,
    "PathType" integer NOT NULL,
    "Computer" varchar(50),
    "FilePath" varchar(1024),
    "RecordStatus" integer NOT NULL
);

-- ReportingPath
CREATE TABLE "dbo"."ReportPaths" (
    "RecordID" integer PRIMARY KEY,
    "Updated" timestamp,
    "Computer" varchar(15),
    "ReportPath" varchar(1024),
    "RecordStatus" integer NOT NULL
);

-- BPS_DBVersion (no [Table]; EF's pluraliser leaves a name with an underscore unchanged)
CREATE TABLE "dbo"."BPS_DBVersion" (
    "SettingValue" text PRIMARY KEY
);
