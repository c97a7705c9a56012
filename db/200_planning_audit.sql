-- Planning an extraction (job 7) and the extraction audit and client diagnostics (job 9).
-- Job 7: the extraction queries of each practice software package ([API].[GetSQLQueryList]), a
-- practice's extraction settings, stopped flag, initial-extract check, message handling, last
-- extraction date, status and the database date.
-- Job 9: the [AUDIT] reads of the payload audit, extraction details and web-job runs, and the
-- desktop, service and debug records the clients write.
-- Reads and writes the tables of db/000_core.sql (dbo.Practice, dbo.PHN, PS.Patient) and
-- db/100_ingestion.sql (API.PracticeRecordCount, AUDIT.PracticeExtractionPayload).
SET check_function_bodies = off;
SET client_min_messages = warning;

CREATE SCHEMA IF NOT EXISTS "API";
CREATE SCHEMA IF NOT EXISTS "AUDIT";

-- Re-runnable: this file's functions and views are dropped first (their result shapes may change).
-- Results with a column named as a parameter ("PracticeID", "ID") are views: RETURNS TABLE cannot
-- name an output column as an input parameter.
DROP FUNCTION IF EXISTS "API"."GetSQLQueryList";
DROP FUNCTION IF EXISTS "API"."GetPracticeExtractDetails";
DROP FUNCTION IF EXISTS "API"."UpdatePracticeExtractDetails";
DROP FUNCTION IF EXISTS "API"."GetPracticeOptedOutPatients";
DROP FUNCTION IF EXISTS "API"."GetPracticeInactiveLinkedPatients";
DROP FUNCTION IF EXISTS "API"."CheckIfinitialExtractHasCompleted";
DROP FUNCTION IF EXISTS "API"."GetPracticeStoppedStatus";
DROP FUNCTION IF EXISTS "API"."UpdatePracticeStoppedStatus";
DROP FUNCTION IF EXISTS "API"."GetPracticeMessageHandlingDetails";
DROP FUNCTION IF EXISTS "API"."GetPracticeLastExtractDate";
DROP FUNCTION IF EXISTS "API"."GetPracticeStatus";
DROP FUNCTION IF EXISTS "API"."GetCurrentDatabaseDate";
DROP FUNCTION IF EXISTS "AUDIT"."GetPracticeExtractedDetails";
DROP FUNCTION IF EXISTS "AUDIT"."GetPracticeExtractedPayloadDetail";
DROP FUNCTION IF EXISTS "AUDIT"."GetPracticeExtractedPayloadErrorDetail";
DROP FUNCTION IF EXISTS "AUDIT"."GetPracticeExtractionDetails";
DROP FUNCTION IF EXISTS "AUDIT"."GetPracticeExtractionDetailsByPHN";
DROP FUNCTION IF EXISTS "AUDIT"."GetPracticeWebJobsDetailsByPHN";
DROP FUNCTION IF EXISTS "AUDIT"."GetPracticeWebJobsDetails";
DROP FUNCTION IF EXISTS "AUDIT"."CreateDebugDetail";
DROP FUNCTION IF EXISTS "AUDIT"."CreateDesktopDetail";
DROP FUNCTION IF EXISTS "AUDIT"."CreateServiceDetail";
DROP VIEW IF EXISTS "API"."vwPracticeMessageHandlingDetail";
DROP VIEW IF EXISTS "API"."vwPracticeStatus";
DROP VIEW IF EXISTS "AUDIT"."vwPracticeExtractedDetail";
DROP VIEW IF EXISTS "AUDIT"."vwPracticeExtractedPayloadDetail";
DROP VIEW IF EXISTS "AUDIT"."vwPracticeExtractionDetail";
DROP VIEW IF EXISTS "AUDIT"."vwPracticeWebJob";

-- =============================================================================================
-- Job 7: planning an extraction
-- =============================================================================================

-- Practice columns of this file: whether the initial extract has been reported complete (so the
-- post-initial-extract web job is queued once), and whether the practice's client shows the
-- medication-safety notification messages (MessageHandlingDetailModel).
ALTER TABLE "dbo"."Practice" ADD COLUMN IF NOT EXISTS "InitialExtractCompleted" boolean NOT NULL DEFAULT false;
ALTER TABLE "dbo"."Practice" ADD COLUMN IF NOT EXISTS "MedicationSafetyNotificationsEnabled" boolean NOT NULL DEFAULT false;

-- API.SQLQuery: the extraction query of each record table (Ref.ExtractionTable) for each practice
-- software package (dbo.PracticeSoftware). The extractor runs Query verbatim on the practice's
-- own database (BaseDbContext.ExecuteQueryToModel(TableID, Query)), which materialises the rows
-- as that table's Extract*Model: every column is named as a member of the model and typed as it,
-- and every non-nullable member gets a value. The query takes no parameters (SqlQuery is called
-- with the text alone), so it reads the whole table. Members the practice database has no column
-- for get 0 / false / NULL. QueryType: the enum QueryType names no member; 1 is the one kind
-- stored here (rows read through ExecuteQueryToModel / ExecuteQueryToCsv).
CREATE TABLE IF NOT EXISTS "API"."SQLQuery" (
    "ID"                 serial PRIMARY KEY,
    "PracticeSoftwareID" integer NOT NULL,
    "ExtractionTableID"  integer NOT NULL,
    "QueryType"          integer NOT NULL DEFAULT 1,
    "Query"              text NOT NULL,
    UNIQUE ("PracticeSoftwareID", "ExtractionTableID", "QueryType")
);

-- Written in T-SQL (bracketed identifiers, CAST, CASE, COALESCE): the practice databases are
-- SQL Server databases.
INSERT INTO "API"."SQLQuery" ("PracticeSoftwareID", "ExtractionTableID", "QueryType", "Query") VALUES
-- Best Practice Patient
(1, 1, 1, $q$SELECT [InternalID] AS [ID], CAST(NULL AS varchar(50)) AS [EID], CAST(NULL AS varchar(50)) AS [UID],
       CAST(0 AS smallint) AS [ATSI], 0 AS [EthnicCode], CAST(NULL AS varchar(50)) AS [GenderCode],
       [SexCode], CAST(NULL AS varchar(50)) AS [StatusCode], [PatientStatus],
       CAST(0 AS bit) AS [Veteran], 0 AS [DateFactor], CAST(NULL AS varchar(50)) AS [MDStatusCode],
       CAST(NULL AS int) AS [BPRecordStatus],
       COALESCE([Updated], CAST('1900-01-01' AS datetime)) AS [Created], [Updated],
       CAST(0 AS bit) AS [OptOut]
FROM [dbo].[Patients]$q$),
-- Best Practice Staff
(1, 2, 1, $q$SELECT [USERID] AS [ID], CAST(NULL AS varchar(50)) AS [StatusCode], [RecordStatus],
       CASE WHEN [GROUPCODE] IN (3, 4) THEN CAST(1 AS bit) ELSE CAST(0 AS bit) END AS [IsDoctor],
       CAST(NULL AS varchar(50)) AS [MDStatusCode], [RecordStatus] AS [BPRecordStatus],
       COALESCE([Updated], CAST('1900-01-01' AS datetime)) AS [Created], [Updated]
FROM [dbo].[USERS]$q$),
-- Best Practice PathologyRequest
(1, 3, 1, $q$SELECT [ReportID] AS [ID], [InternalID] AS [PatientID], 0 AS [StaffID],
       CAST(NULL AS datetime) AS [RequestDate], CAST(NULL AS datetime) AS [ReportDate],
       CAST(NULL AS varchar(50)) AS [TestName], CAST(NULL AS varchar(50)) AS [MDStatusCode],
       CAST(NULL AS int) AS [BPRecordStatus], [Created], [Updated]
FROM [dbo].[Investigations]$q$),
-- Best Practice PatientVisit
(1, 4, 1, $q$SELECT [InvoiceID] AS [ID], [InternalID] AS [PatientID], 0 AS [StaffID], [Created] AS [VisitDate],
       CAST(0 AS bit) AS [Cancelled], CAST(NULL AS varchar(50)) AS [Location],
       CAST(NULL AS varchar(50)) AS [MDStatusCode], CAST(NULL AS int) AS [BPRecordStatus], [Created],
       [Updated]
FROM [dbo].[Invoices]$q$),
-- Best Practice AllergicReaction
(1, 5, 1, $q$SELECT [RecordID] AS [ID], [InternalID] AS [PatientID], 0 AS [StaffID], 0 AS [AllergyType],
       CAST(NULL AS varchar(50)) AS [AllergicTo], CAST(NULL AS varchar(50)) AS [Reaction],
       0 AS [Severity], CAST(NULL AS varchar(50)) AS [MDStatusCode],
       CAST(NULL AS int) AS [BPRecordStatus], [Created], [Updated]
FROM [dbo].[Reactions]$q$),
-- Best Practice AppointmentDate
(1, 6, 1, $q$SELECT [RecordID] AS [ID], [InternalID] AS [PatientID], 0 AS [StaffID], [AppointmentDate],
       0 AS [MDFlag], 0 AS [BPAppointmentCode], CAST(NULL AS varchar(50)) AS [Location],
       CAST(NULL AS varchar(50)) AS [MDStatusCode], CAST(NULL AS int) AS [BPRecordStatus],
       [Updated] AS [Created], [Updated]
FROM [dbo].[Appointments]$q$),
-- Best Practice ClinicalHistory
(1, 7, 1, $q$SELECT [RecordID] AS [ID], [InternalID] AS [PatientID], 0 AS [StaffID], 0 AS [YearTranspired],
       CAST(NULL AS varchar(50)) AS [MDDocle], 0 AS [BPTermID], CAST(NULL AS varchar(50)) AS [Reason],
       CAST(0 AS bit) AS [ProvisionDiagnosis], CAST(0 AS bit) AS [MDActive], 0 AS [BPStatusCode],
       CAST(NULL AS varchar(50)) AS [MDStatusCode], CAST(NULL AS int) AS [BPRecordStatus], [Created],
       [Updated]
FROM [dbo].[PastHistory]$q$),
-- Best Practice Consultation
(1, 8, 1, $q$SELECT [VisitID] AS [ID], [InternalID] AS [PatientID], [USERID] AS [StaffID], [Created] AS [Date],
       CAST(NULL AS varchar(50)) AS [MDStatusCode], CAST(NULL AS int) AS [BPRecordStatus], [Created],
       [Updated]
FROM [dbo].[Visits]$q$),
-- Best Practice Document
(1, 9, 1, $q$SELECT [DocumentID] AS [ID], [InternalID] AS [PatientID], CAST(NULL AS varchar(50)) AS [Category],
       CAST(NULL AS datetime) AS [DateReceived], CAST(NULL AS varchar(50)) AS [DocumentFrom],
       CAST(NULL AS varchar(50)) AS [MDNotation], 0 AS [BPNotation],
       CAST(NULL AS int) AS [CheckedByID], CAST(NULL AS datetime) AS [CheckedDate],
       CAST(NULL AS varchar(50)) AS [MDStatusCode], CAST(NULL AS int) AS [BPRecordStatus], [Created],
       [Updated]
FROM [dbo].[CORRESPONDENCEIN]$q$),
-- Best Practice Immunisation
(1, 10, 1, $q$SELECT [RecordID] AS [ID], [InternalID] AS [PatientID], 0 AS [StaffID],
       CAST(NULL AS datetime) AS [ImmunisationDate], CAST(NULL AS varchar(50)) AS [VaccineName],
       CAST(NULL AS varchar(50)) AS [MDStatusCode], CAST(NULL AS int) AS [BPRecordStatus], [Created],
       [Updated]
FROM [dbo].[Immunisations]$q$),
-- Best Practice MBSBilledRecord
(1, 11, 1, $q$SELECT [ServiceID] AS [ID], [InvoiceID] AS [PatientVisitID], CAST(NULL AS datetime) AS [Date],
       0 AS [MBSItem], CAST(0 AS bit) AS [Cancelled], CAST(NULL AS varchar(50)) AS [MDStatusCode],
       CAST(NULL AS int) AS [BPRecordStatus], [Created], [Updated]
FROM [dbo].[Services]$q$),
-- Best Practice Medication
(1, 12, 1, $q$SELECT [RecordID] AS [ID], [InternalID] AS [PatientID], [CreatedBy] AS [StaffID],
       [ProductID] AS [DrugNumber], [Dose], [Quantity], CAST(0 AS smallint) AS [Repeats],
       CAST(NULL AS datetime) AS [FirstDate], CAST(NULL AS datetime) AS [LastDate],
       [DELETIONDATE] AS [CeasedDate], CAST(NULL AS varchar(50)) AS [MDDrugStatus],
       0 AS [BPDrugStatus], CAST(NULL AS varchar(50)) AS [MDFrequency], [Frequency] AS [BPFrequency],
       CAST(NULL AS varchar(50)) AS [MDRoute], 0 AS [BPRoute], CAST(NULL AS varchar(50)) AS [MDDocle],
       0 AS [BPTermID], CAST(NULL AS varchar(50)) AS [Reason],
       CAST(NULL AS varchar(50)) AS [MDStatusCode], CAST(NULL AS int) AS [BPRecordStatus], [Created],
       [Updated]
FROM [dbo].[CurrentRX]$q$),
-- Best Practice Observation
(1, 13, 1, $q$SELECT [RecordID] AS [ID], [InternalID] AS [PatientID], 0 AS [StaffID],
       CAST(NULL AS varchar(50)) AS [Type], CAST(NULL AS varchar(50)) AS [Measurement],
       CAST(NULL AS datetime) AS [Date], CAST(NULL AS varchar(50)) AS [MDAction],
       CAST(NULL AS varchar(50)) AS [MDStatusCode], CAST(NULL AS int) AS [BPRecordStatus], [Created],
       [Updated]
FROM [dbo].[Observations]$q$),
-- Best Practice PathologyResult
(1, 14, 1, $q$SELECT [RecordID] AS [ID], [ReportID] AS [PathologyRequestID], CAST(NULL AS datetime) AS [Date],
       CAST(NULL AS varchar(50)) AS [LOINC], CAST(NULL AS varchar(50)) AS [ResultName],
       CAST(NULL AS varchar(50)) AS [Result], CAST(NULL AS varchar(50)) AS [Units],
       CAST(NULL AS varchar(50)) AS [Range], CAST(NULL AS varchar(50)) AS [AbnormalFlag],
       CAST(NULL AS varchar(50)) AS [MDStatusCode], CAST(NULL AS int) AS [BPRecordStatus], [Created],
       [Updated]
FROM [dbo].[ReportValues]$q$),
-- Best Practice PatientLifestyle
(1, 15, 1, $q$SELECT [InternalID] AS [ID], [InternalID] AS [PatientID],
       CAST(NULL AS varchar(50)) AS [MDAllergyStatus], 0 AS [BPAllergyStatus],
       CAST(NULL AS varchar(50)) AS [MDSmokingStatus], 0 AS [BPSmokingStatus], 0 AS [MDAlcoholStatus],
       0 AS [BPAlcoholStatus], 0 AS [AuditC], CAST(0 AS bit) AS [LivesAlone],
       CAST(0 AS bit) AS [RACF], CAST(NULL AS varchar(50)) AS [MDStatusCode],
       CAST(NULL AS int) AS [BPRecordStatus], [Created], [Updated]
FROM [dbo].[Clinical]$q$),
-- Best Practice Pregnancy
(1, 16, 1, $q$SELECT [PregnancyID] AS [ID], [InternalID] AS [PatientID], CAST(NULL AS datetime) AS [EDC],
       CAST(NULL AS datetime) AS [EDCUS], CAST(NULL AS datetime) AS [LNMPDate],
       CAST(NULL AS datetime) AS [EndDate], CAST(NULL AS varchar(50)) AS [MDStatusCode],
       CAST(NULL AS int) AS [BPRecordStatus], [Created], [Updated]
FROM [dbo].[Pregnancies]$q$),
-- Best Practice Prescription
(1, 17, 1, $q$SELECT [RecordID] AS [ID], [InternalID] AS [PatientID], 0 AS [StaffID], 0 AS [DrugNumber],
       CAST(NULL AS varchar(50)) AS [DrugName], CAST(NULL AS varchar(50)) AS [Strength],
       CAST(NULL AS varchar(50)) AS [Dose], CAST(NULL AS varchar(50)) AS [MDFrequency],
       0 AS [BPFrequency], CAST(NULL AS varchar(50)) AS [MDRoute], 0 AS [BPRoute], 0 AS [Quantity],
       CAST(0 AS smallint) AS [Repeats], CAST(NULL AS datetime) AS [Date],
       CAST(NULL AS varchar(50)) AS [MDStatusCode], CAST(NULL AS int) AS [BPRecordStatus], [Created],
       [Updated]
FROM [dbo].[ScriptItems]$q$),
-- Best Practice VisitReason
(1, 18, 1, $q$SELECT [RecordID] AS [ID], [InternalID] AS [PatientID], 0 AS [StaffID],
       CAST(NULL AS datetime) AS [VisitDate], CAST(NULL AS varchar(50)) AS [MDDocle],
       CAST(NULL AS varchar(50)) AS [BPTermID], CAST(NULL AS varchar(50)) AS [Reason],
       CAST(NULL AS varchar(50)) AS [MDStatusCode], CAST(NULL AS int) AS [BPRecordStatus], [Created],
       [Updated]
FROM [dbo].[VisitReason]$q$),
-- Best Practice PapSmear
(1, 19, 1, $q$SELECT [RecordID] AS [ID], [InternalID] AS [PatientID], 0 AS [StaffID],
       CAST(NULL AS datetime) AS [PapDate], CAST(NULL AS varchar(50)) AS [MDPapCode],
       0 AS [BPPapCode], CAST(0 AS bit) AS [HPV], CAST(0 AS bit) AS [EndOcx], [Created], [Updated],
       CAST(0 AS bit) AS [OptOut]
FROM [dbo].[PapSmears]$q$),
-- Best Practice Birth
(1, 20, 1, $q$SELECT [RecordID] AS [ID], [Child_ID] AS [PatientID], 0 AS [PregnancyID], 0 AS [Weight],
       CAST(NULL AS varchar(50)) AS [MDStatusCode], CAST(NULL AS int) AS [BPRecordStatus], [Created],
       [Updated]
FROM [dbo].[Births]$q$),
-- Medical Director Patient
(2, 1, 1, $q$SELECT [PATIENT_ID] AS [ID], CAST(NULL AS varchar(50)) AS [EID], CAST(NULL AS varchar(50)) AS [UID],
       [ATSI], 0 AS [EthnicCode], [GENDER_CODE] AS [GenderCode], 0 AS [SexCode],
       [STATUS_CODE] AS [StatusCode], 0 AS [PatientStatus], CAST(0 AS bit) AS [Veteran],
       0 AS [DateFactor], [STATUS_CODE] AS [MDStatusCode], CAST(NULL AS int) AS [BPRecordStatus],
       [Stamp_DateTime] AS [Created], [Stamp_DateTime] AS [Updated], CAST(0 AS bit) AS [OptOut]
FROM [dbo].[CM_PATIENT]$q$),
-- Medical Director Staff
(2, 2, 1, $q$SELECT [RESOURCE_ID] AS [ID], [MD_STATUS] AS [StatusCode], CAST(NULL AS int) AS [RecordStatus],
       CASE WHEN [RESOURCE_TYPE] = 'DOCTOR' THEN CAST(1 AS bit) ELSE CAST(0 AS bit) END AS [IsDoctor],
       [MD_STATUS] AS [MDStatusCode], CAST(NULL AS int) AS [BPRecordStatus],
       [Stamp_DateTime] AS [Created], [Stamp_DateTime] AS [Updated]
FROM [dbo].[CM_RESOURCE]$q$),
-- Medical Director PathologyRequest
(2, 3, 1, $q$SELECT [Pathology_ID] AS [ID], COALESCE([Patient_ID], 0) AS [PatientID], 0 AS [StaffID],
       CAST(NULL AS datetime) AS [RequestDate], CAST(NULL AS datetime) AS [ReportDate],
       CAST(NULL AS varchar(50)) AS [TestName], CAST(NULL AS varchar(50)) AS [MDStatusCode],
       CAST(NULL AS int) AS [BPRecordStatus], [Stamp_Created_DateTime] AS [Created],
       [Stamp_DateTime] AS [Updated]
FROM [dbo].[MD_Pathology]$q$),
-- Medical Director PatientVisit
(2, 4, 1, $q$SELECT [VisitRecordID] AS [ID], [PatientNo] AS [PatientID], 0 AS [StaffID], [VisitDate],
       CAST(0 AS bit) AS [Cancelled], CAST(NULL AS varchar(50)) AS [Location],
       CAST(NULL AS varchar(50)) AS [MDStatusCode], CAST(NULL AS int) AS [BPRecordStatus],
       [VisitDate] AS [Created], CAST(NULL AS datetime) AS [Updated]
FROM [dbo].[Visit]$q$),
-- Medical Director AllergicReaction
(2, 5, 1, $q$SELECT [Reaction_ID] AS [ID], [Patient_ID] AS [PatientID], 0 AS [StaffID], 0 AS [AllergyType],
       CAST(NULL AS varchar(50)) AS [AllergicTo], CAST(NULL AS varchar(50)) AS [Reaction],
       0 AS [Severity], CAST(NULL AS varchar(50)) AS [MDStatusCode],
       CAST(NULL AS int) AS [BPRecordStatus], [Stamp_Created_DateTime] AS [Created],
       [Stamp_DateTime] AS [Updated]
FROM [dbo].[MD_Reaction]$q$),
-- Medical Director AppointmentDate
(2, 6, 1, $q$SELECT [APPTID] AS [ID], [PatientID], 0 AS [StaffID], [When] AS [AppointmentDate], 0 AS [MDFlag],
       0 AS [BPAppointmentCode], CAST(NULL AS varchar(50)) AS [Location],
       CAST(NULL AS varchar(50)) AS [MDStatusCode], CAST(NULL AS int) AS [BPRecordStatus],
       [When] AS [Created], CAST(NULL AS datetime) AS [Updated]
FROM [dbo].[APPT]$q$),
-- Medical Director ClinicalHistory
(2, 7, 1, $q$SELECT [History_ID] AS [ID], [Patient_ID] AS [PatientID], 0 AS [StaffID], 0 AS [YearTranspired],
       CAST(NULL AS varchar(50)) AS [MDDocle], 0 AS [BPTermID], CAST(NULL AS varchar(50)) AS [Reason],
       CAST(0 AS bit) AS [ProvisionDiagnosis], CAST(0 AS bit) AS [MDActive], 0 AS [BPStatusCode],
       CAST(NULL AS varchar(50)) AS [MDStatusCode], CAST(NULL AS int) AS [BPRecordStatus],
       [Stamp_Created_DateTime] AS [Created], [Stamp_DateTime] AS [Updated]
FROM [dbo].[MD_History]$q$),
-- Medical Director Consultation
(2, 8, 1, $q$SELECT [PROGRESS_ID] AS [ID], [PATIENT_ID] AS [PatientID], COALESCE([RESOURCE_ID], 0) AS [StaffID],
       CAST(NULL AS datetime) AS [Date], CAST(NULL AS varchar(50)) AS [MDStatusCode],
       CAST(NULL AS int) AS [BPRecordStatus], [STAMP_CREATED_DATETIME] AS [Created],
       [STAMP_DATETIME] AS [Updated]
FROM [dbo].[MD_Progress]$q$),
-- Medical Director Document
(2, 9, 1, $q$SELECT [Document_ID] AS [ID], [Patient_ID] AS [PatientID], CAST(NULL AS varchar(50)) AS [Category],
       CAST(NULL AS datetime) AS [DateReceived], CAST(NULL AS varchar(50)) AS [DocumentFrom],
       CAST(NULL AS varchar(50)) AS [MDNotation], 0 AS [BPNotation],
       CAST(NULL AS int) AS [CheckedByID], CAST(NULL AS datetime) AS [CheckedDate],
       CAST(NULL AS varchar(50)) AS [MDStatusCode], CAST(NULL AS int) AS [BPRecordStatus],
       [Stamp_Created_Date] AS [Created], [Stamp_DateTime] AS [Updated]
FROM [dbo].[MD_Document]$q$),
-- Medical Director Immunisation
(2, 10, 1, $q$SELECT [Immunisation_ID] AS [ID], [Patient_ID] AS [PatientID], 0 AS [StaffID],
       CAST(NULL AS datetime) AS [ImmunisationDate], CAST(NULL AS varchar(50)) AS [VaccineName],
       CAST(NULL AS varchar(50)) AS [MDStatusCode], CAST(NULL AS int) AS [BPRecordStatus],
       [Stamp_Created_DateTime] AS [Created], [Stamp_DateTime] AS [Updated]
FROM [dbo].[MD_Immunisation]$q$),
-- Medical Director MBSBilledRecord
(2, 11, 1, $q$SELECT [ServRecID] AS [ID], [VisitRecordID] AS [PatientVisitID], [DTS] AS [Date], 0 AS [MBSItem],
       CAST(0 AS bit) AS [Cancelled], CAST(NULL AS varchar(50)) AS [MDStatusCode],
       CAST(NULL AS int) AS [BPRecordStatus], [DTS] AS [Created], CAST(NULL AS datetime) AS [Updated]
FROM [dbo].[Service]$q$),
-- Medical Director Medication
(2, 12, 1, $q$SELECT [RX_ID] AS [ID], [PATIENT_ID] AS [PatientID], [STAMP_USER_ID] AS [StaffID],
       [DRUG_NO] AS [DrugNumber], [DOSE] AS [Dose], 0 AS [Quantity], CAST(0 AS smallint) AS [Repeats],
       CAST(NULL AS datetime) AS [FirstDate], CAST(NULL AS datetime) AS [LastDate],
       [Ceased_Date] AS [CeasedDate], CAST(NULL AS varchar(50)) AS [MDDrugStatus],
       0 AS [BPDrugStatus], [FREQUENCY] AS [MDFrequency], 0 AS [BPFrequency],
       CAST(NULL AS varchar(50)) AS [MDRoute], 0 AS [BPRoute], CAST(NULL AS varchar(50)) AS [MDDocle],
       0 AS [BPTermID], CAST(NULL AS varchar(50)) AS [Reason],
       CAST(NULL AS varchar(50)) AS [MDStatusCode], CAST(NULL AS int) AS [BPRecordStatus],
       [Stamp_Created_DateTime] AS [Created], [Stamp_DateTime] AS [Updated]
FROM [dbo].[MD_RX]$q$),
-- Medical Director Observation
(2, 13, 1, $q$SELECT [Measure_ID] AS [ID], [Patient_ID] AS [PatientID], 0 AS [StaffID],
       CAST(NULL AS varchar(50)) AS [Type], CAST(NULL AS varchar(50)) AS [Measurement],
       CAST(NULL AS datetime) AS [Date], CAST(NULL AS varchar(50)) AS [MDAction],
       CAST(NULL AS varchar(50)) AS [MDStatusCode], CAST(NULL AS int) AS [BPRecordStatus],
       [Stamp_Created_DateTime] AS [Created], [Stamp_DateTime] AS [Updated]
FROM [dbo].[MD_MEASURE]$q$),
-- Medical Director PathologyResult
(2, 14, 1, $q$SELECT [Pathology_Atom_ID] AS [ID], [Pathology_ID] AS [PathologyRequestID],
       CAST(NULL AS datetime) AS [Date], CAST(NULL AS varchar(50)) AS [LOINC],
       CAST(NULL AS varchar(50)) AS [ResultName], CAST(NULL AS varchar(50)) AS [Result],
       CAST(NULL AS varchar(50)) AS [Units], CAST(NULL AS varchar(50)) AS [Range],
       CAST(NULL AS varchar(50)) AS [AbnormalFlag], CAST(NULL AS varchar(50)) AS [MDStatusCode],
       CAST(NULL AS int) AS [BPRecordStatus], [Stamp_Created_DateTime] AS [Created],
       [Stamp_DateTime] AS [Updated]
FROM [dbo].[MD_Pathology_Atom]$q$),
-- Medical Director PatientLifestyle
(2, 15, 1, $q$SELECT [Patient_Clinical_ID] AS [ID], [Patient_ID] AS [PatientID],
       CAST(NULL AS varchar(50)) AS [MDAllergyStatus], 0 AS [BPAllergyStatus],
       CAST(NULL AS varchar(50)) AS [MDSmokingStatus], 0 AS [BPSmokingStatus], 0 AS [MDAlcoholStatus],
       0 AS [BPAlcoholStatus], 0 AS [AuditC], CAST(0 AS bit) AS [LivesAlone],
       CAST(0 AS bit) AS [RACF], CAST(NULL AS varchar(50)) AS [MDStatusCode],
       CAST(NULL AS int) AS [BPRecordStatus], [Stamp_Created_DateTime] AS [Created],
       [Stamp_DateTime] AS [Updated]
FROM [dbo].[MD_Patient_Clinical]$q$),
-- Medical Director Pregnancy
(2, 16, 1, $q$SELECT [Pregnancy_ID] AS [ID], [Patient_ID] AS [PatientID], CAST(NULL AS datetime) AS [EDC],
       CAST(NULL AS datetime) AS [EDCUS], CAST(NULL AS datetime) AS [LNMPDate],
       CAST(NULL AS datetime) AS [EndDate], CAST(NULL AS varchar(50)) AS [MDStatusCode],
       CAST(NULL AS int) AS [BPRecordStatus], [Stamp_Created_DateTime] AS [Created],
       [Stamp_DateTime] AS [Updated]
FROM [dbo].[MD_Pregnancy]$q$),
-- Medical Director Prescription
(2, 17, 1, $q$SELECT [Prescription_ID] AS [ID], [Patient_ID] AS [PatientID], 0 AS [StaffID], 0 AS [DrugNumber],
       CAST(NULL AS varchar(50)) AS [DrugName], CAST(NULL AS varchar(50)) AS [Strength],
       CAST(NULL AS varchar(50)) AS [Dose], CAST(NULL AS varchar(50)) AS [MDFrequency],
       0 AS [BPFrequency], CAST(NULL AS varchar(50)) AS [MDRoute], 0 AS [BPRoute], 0 AS [Quantity],
       CAST(0 AS smallint) AS [Repeats], CAST(NULL AS datetime) AS [Date],
       CAST(NULL AS varchar(50)) AS [MDStatusCode], CAST(NULL AS int) AS [BPRecordStatus],
       [Stamp_Created_DateTime] AS [Created], [Stamp_DateTime] AS [Updated]
FROM [dbo].[MD_Prescription]$q$),
-- Medical Director VisitReason
(2, 18, 1, $q$SELECT [Diagnosis_ID] AS [ID], [Patient_ID] AS [PatientID], 0 AS [StaffID],
       CAST(NULL AS datetime) AS [VisitDate], CAST(NULL AS varchar(50)) AS [MDDocle],
       CAST(NULL AS varchar(50)) AS [BPTermID], CAST(NULL AS varchar(50)) AS [Reason],
       CAST(NULL AS varchar(50)) AS [MDStatusCode], CAST(NULL AS int) AS [BPRecordStatus],
       [Stamp_Created_DateTime] AS [Created], [Stamp_DateTime] AS [Updated]
FROM [dbo].[MD_Diagnosis]$q$),
-- Medical Director PapSmear
(2, 19, 1, $q$SELECT [Pap_Smear_ID] AS [ID], [Patient_ID] AS [PatientID], 0 AS [StaffID],
       CAST(NULL AS datetime) AS [PapDate], CAST(NULL AS varchar(50)) AS [MDPapCode],
       0 AS [BPPapCode], CAST(0 AS bit) AS [HPV], CAST(0 AS bit) AS [EndOcx],
       [Stamp_Created_DateTime] AS [Created], [Stamp_DateTime] AS [Updated],
       CAST(0 AS bit) AS [OptOut]
FROM [dbo].[MD_Pap_Smear]$q$),
-- Medical Director Birth
(2, 20, 1, $q$SELECT [Pregnancy_Outcome_ID] AS [ID], [Child_ID] AS [PatientID], 0 AS [PregnancyID], 0 AS [Weight],
       CAST(NULL AS varchar(50)) AS [MDStatusCode], CAST(NULL AS int) AS [BPRecordStatus],
       [Stamp_Created_DateTime] AS [Created], [Stamp_DateTime] AS [Updated]
FROM [dbo].[MD_Pregnancy_Outcome]$q$)
ON CONFLICT ("PracticeSoftwareID", "ExtractionTableID", "QueryType") DO UPDATE SET "Query" = EXCLUDED."Query";

-- EXEC [API].[GetSQLQueryList] @PracticeID, @IncludePatients, @IncludeAllergicReactions, ...,
-- @IncludeBirths (20 flags, 1 = include): the queries of the practice's package for the tables
-- asked for, in ExtractionTable order, which loads patients and staff first and every table after
-- the one it refers to (pathology requests before results, visits before MBS items, pregnancies
-- before births). An unknown or deleted practice gets no rows.
CREATE FUNCTION "API"."GetSQLQueryList"(
    "PracticeID" integer,
    "IncludePatients" integer,
    "IncludeAllergicReactions" integer,
    "IncludeAppointmentDates" integer,
    "IncludeClinicalHistory" integer,
    "IncludeConsultations" integer,
    "IncludeDocuments" integer,
    "IncludeImmunisations" integer,
    "IncludeMBSBilledRecords" integer,
    "IncludeMedications" integer,
    "IncludeObservations" integer,
    "IncludePathologyRequests" integer,
    "IncludePathologyResults" integer,
    "IncludePatientLifestyles" integer,
    "IncludePatientVisits" integer,
    "IncludePregnancies" integer,
    "IncludePrescriptions" integer,
    "IncludeVisitReasons" integer,
    "IncludeStaff" integer,
    "IncludePapSmears" integer,
    "IncludeBirths" integer)
RETURNS TABLE("TableID" integer, "Query" text, "QueryType" integer)
LANGUAGE sql STABLE AS $$
SELECT q."ExtractionTableID", q."Query", q."QueryType"
FROM "dbo"."Practice" p
JOIN "API"."SQLQuery" q ON q."PracticeSoftwareID" = p."PracticeSoftwareID"
JOIN (VALUES
    (1,  "GetSQLQueryList"."IncludePatients"),
    (2,  "GetSQLQueryList"."IncludeStaff"),
    (3,  "GetSQLQueryList"."IncludePathologyRequests"),
    (4,  "GetSQLQueryList"."IncludePatientVisits"),
    (5,  "GetSQLQueryList"."IncludeAllergicReactions"),
    (6,  "GetSQLQueryList"."IncludeAppointmentDates"),
    (7,  "GetSQLQueryList"."IncludeClinicalHistory"),
    (8,  "GetSQLQueryList"."IncludeConsultations"),
    (9,  "GetSQLQueryList"."IncludeDocuments"),
    (10, "GetSQLQueryList"."IncludeImmunisations"),
    (11, "GetSQLQueryList"."IncludeMBSBilledRecords"),
    (12, "GetSQLQueryList"."IncludeMedications"),
    (13, "GetSQLQueryList"."IncludeObservations"),
    (14, "GetSQLQueryList"."IncludePathologyResults"),
    (15, "GetSQLQueryList"."IncludePatientLifestyles"),
    (16, "GetSQLQueryList"."IncludePregnancies"),
    (17, "GetSQLQueryList"."IncludePrescriptions"),
    (18, "GetSQLQueryList"."IncludeVisitReasons"),
    (19, "GetSQLQueryList"."IncludePapSmears"),
    (20, "GetSQLQueryList"."IncludeBirths")) AS f ("ExtractionTableID", "Include")
    ON f."ExtractionTableID" = q."ExtractionTableID" AND f."Include" = 1
WHERE p."PracticeID" = "GetSQLQueryList"."PracticeID"
  AND NOT p."IsDeleted"
ORDER BY q."ExtractionTableID", q."QueryType";
$$;

-- EXEC [API].[GetPracticeExtractDetails] @PracticeID -> PracticeExtractValues; no row for an
-- unknown or deleted practice.
CREATE FUNCTION "API"."GetPracticeExtractDetails"("PracticeID" integer)
RETURNS TABLE("ExtractPollingPeriod" integer, "ExtractRecordCount" integer,
              "FirstRunExtractPollingPeriod" integer, "FirstRunExtractRecordCount" integer,
              "ExtractQuietStartHour" integer, "ExtractQuietEndHour" integer,
              "LastExtractedRecordCount" integer, "Stopped" boolean)
LANGUAGE sql STABLE AS $$
SELECT p."ExtractPollingPeriod", p."ExtractRecordCount", p."FirstRunExtractPollingPeriod",
       p."FirstRunExtractRecordCount", p."ExtractQuietStartHour", p."ExtractQuietEndHour",
       p."LastExtractedRecordCount", p."Stopped"
FROM "dbo"."Practice" p
WHERE p."PracticeID" = "GetPracticeExtractDetails"."PracticeID"
  AND NOT p."IsDeleted";
$$;

-- EXEC [API].[UpdatePracticeExtractDetails] @PracticeID, @ExtractPollingPeriod, @ExtractRecordCount,
-- @FirstRunExtractPollingPeriod, @FirstRunExtractRecordCount, @ExtractQuietStartHour,
-- @ExtractQuietEndHour (Stopped is not sent and not changed).
CREATE FUNCTION "API"."UpdatePracticeExtractDetails"(
    "PracticeID" integer,
    "ExtractPollingPeriod" integer,
    "ExtractRecordCount" integer,
    "FirstRunExtractPollingPeriod" integer,
    "FirstRunExtractRecordCount" integer,
    "ExtractQuietStartHour" integer,
    "ExtractQuietEndHour" integer)
RETURNS void
LANGUAGE sql AS $$
UPDATE "dbo"."Practice"
SET "ExtractPollingPeriod" = "UpdatePracticeExtractDetails"."ExtractPollingPeriod",
    "ExtractRecordCount" = "UpdatePracticeExtractDetails"."ExtractRecordCount",
    "FirstRunExtractPollingPeriod" = "UpdatePracticeExtractDetails"."FirstRunExtractPollingPeriod",
    "FirstRunExtractRecordCount" = "UpdatePracticeExtractDetails"."FirstRunExtractRecordCount",
    "ExtractQuietStartHour" = "UpdatePracticeExtractDetails"."ExtractQuietStartHour",
    "ExtractQuietEndHour" = "UpdatePracticeExtractDetails"."ExtractQuietEndHour"
WHERE "PracticeID" = "UpdatePracticeExtractDetails"."PracticeID";
$$;

-- EXEC [API].[GetPracticeOptedOutPatients] @PracticeID -> SqlQuery<string>: the practice
-- software's IDs (PS.Patient.PatientID, as text) of the patients opted out through the web client
-- or the practice software; the extractor leaves them out (GetChanged*IDs take them as ints).
CREATE FUNCTION "API"."GetPracticeOptedOutPatients"("PracticeID" integer)
RETURNS TABLE("PatientID" text)
LANGUAGE sql STABLE AS $$
SELECT pt."PatientID"::text
FROM "PS"."Patient" pt
WHERE pt."PracticeID" = "GetPracticeOptedOutPatients"."PracticeID"
  AND (pt."OptOut" OR pt."PracticeSoftwareOptOut")
ORDER BY pt."PatientID";
$$;

-- EXEC [API].[GetPracticeInactiveLinkedPatients] @PracticeID -> SqlQuery<string>: the practice
-- software's IDs of the stored patients that are no longer active there, by the rule the
-- practice contexts use: Best Practice PatientStatus 1, Medical Director STATUS_CODE 'A' or 'V'
-- are active.
CREATE FUNCTION "API"."GetPracticeInactiveLinkedPatients"("PracticeID" integer)
RETURNS TABLE("PatientID" text)
LANGUAGE sql STABLE AS $$
SELECT pt."PatientID"::text
FROM "PS"."Patient" pt
JOIN "dbo"."Practice" p ON p."PracticeID" = pt."PracticeID"
WHERE pt."PracticeID" = "GetPracticeInactiveLinkedPatients"."PracticeID"
  AND CASE p."PracticeSoftwareID"
          WHEN 1 THEN pt."PatientStatus" IS DISTINCT FROM 1
          WHEN 2 THEN coalesce(pt."StatusCode", '') NOT IN ('A', 'V')
          ELSE false
      END
ORDER BY pt."PatientID";
$$;

-- EXEC [API].[CheckIfinitialExtractHasCompleted] @PracticeID, @ReturnValue OUT: 1 the first time
-- every table the practice reported an initial count for ([API].[CreatePracticeRecordCounts]) has
-- at least that many records stored ([API].[UpdatePracticeRecordCount]); the practice is then
-- marked, so later calls give 0 and the post-initial-extract web job is queued once. 0 otherwise.
CREATE FUNCTION "API"."CheckIfinitialExtractHasCompleted"("PracticeID" integer, OUT "ReturnValue" integer)
LANGUAGE plpgsql AS $$
BEGIN
    UPDATE "dbo"."Practice" p
    SET "InitialExtractCompleted" = true
    WHERE p."PracticeID" = "CheckIfinitialExtractHasCompleted"."PracticeID"
      AND NOT p."InitialExtractCompleted"
      AND EXISTS (SELECT 1 FROM "API"."PracticeRecordCount" c
                  WHERE c."PracticeID" = p."PracticeID" AND c."InitialRecordCount" IS NOT NULL)
      AND NOT EXISTS (SELECT 1 FROM "API"."PracticeRecordCount" c
                      WHERE c."PracticeID" = p."PracticeID" AND c."CurrentRecordCount" < c."InitialRecordCount");
    "ReturnValue" := CASE WHEN FOUND THEN 1 ELSE 0 END;
END;
$$;

-- EXEC [API].[GetPracticeStoppedStatus] @PracticeID -> PracticeStoppedStatusModel.
CREATE FUNCTION "API"."GetPracticeStoppedStatus"("PracticeID" integer)
RETURNS TABLE("Stopped" boolean)
LANGUAGE sql STABLE AS $$
SELECT p."Stopped"
FROM "dbo"."Practice" p
WHERE p."PracticeID" = "GetPracticeStoppedStatus"."PracticeID"
  AND NOT p."IsDeleted";
$$;

-- EXEC [API].[UpdatePracticeStoppedStatus] @PracticeID, @Stopped
CREATE FUNCTION "API"."UpdatePracticeStoppedStatus"("PracticeID" integer, "Stopped" boolean)
RETURNS void
LANGUAGE sql AS $$
UPDATE "dbo"."Practice"
SET "Stopped" = "UpdatePracticeStoppedStatus"."Stopped"
WHERE "PracticeID" = "UpdatePracticeStoppedStatus"."PracticeID";
$$;

-- EXEC [API].[GetPracticeMessageHandlingDetails] @PracticeID -> MessageHandlingDetailModel (the
-- caller takes First(), so an unknown practice throws there). The result carries a "PracticeID"
-- column, which a RETURNS TABLE beside the parameter of that name cannot, hence the view.
CREATE VIEW "API"."vwPracticeMessageHandlingDetail" AS
SELECT p."PracticeID", p."MedicationSafetyNotificationsEnabled"
FROM "dbo"."Practice" p
WHERE NOT p."IsDeleted";

CREATE FUNCTION "API"."GetPracticeMessageHandlingDetails"("PracticeID" integer)
RETURNS SETOF "API"."vwPracticeMessageHandlingDetail"
LANGUAGE sql STABLE AS $$
SELECT * FROM "API"."vwPracticeMessageHandlingDetail" v
WHERE v."PracticeID" = "GetPracticeMessageHandlingDetails"."PracticeID";
$$;

-- EXEC [API].[GetPracticeLastExtractDate] @PracticeID -> PracticeExtractInformation {LastRun}:
-- the time of the last ingestion ([API].[UpdatePracticeDetails]); no row before the first one.
CREATE FUNCTION "API"."GetPracticeLastExtractDate"("PracticeID" integer)
RETURNS TABLE("LastRun" timestamp)
LANGUAGE sql STABLE AS $$
SELECT p."LastRun"
FROM "dbo"."Practice" p
WHERE p."PracticeID" = "GetPracticeLastExtractDate"."PracticeID"
  AND p."LastRun" IS NOT NULL;
$$;

-- EXEC [API].[GetPracticeStatus] @PracticeID -> PracticeStatusModel; no row for an unknown or
-- deleted practice.
CREATE VIEW "API"."vwPracticeStatus" AS
SELECT p."PracticeID", p."Stopped", p."InitialExtractCompleted", p."LastRun"
FROM "dbo"."Practice" p
WHERE NOT p."IsDeleted";

CREATE FUNCTION "API"."GetPracticeStatus"("PracticeID" integer)
RETURNS SETOF "API"."vwPracticeStatus"
LANGUAGE sql STABLE AS $$
SELECT * FROM "API"."vwPracticeStatus" v
WHERE v."PracticeID" = "GetPracticeStatus"."PracticeID";
$$;

-- EXEC [API].[GetCurrentDatabaseDate] -> SqlQuery<DateTime>: the database's local time.
CREATE FUNCTION "API"."GetCurrentDatabaseDate"()
RETURNS TABLE("CurrentDate" timestamp)
LANGUAGE sql STABLE AS $$
SELECT LOCALTIMESTAMP::timestamp;
$$;

-- =============================================================================================
-- Job 9: extraction audit and client diagnostics
-- =============================================================================================

-- AUDIT.PracticeWebJob: one row per web-job run for a practice (PracticeFunctionDetailModel),
-- written by the web jobs that take the queue messages ("ProcessPostInitialExtractTasks 42", ...);
-- FunctionName is the message's first word.
CREATE TABLE IF NOT EXISTS "AUDIT"."PracticeWebJob" (
    "ID"           serial PRIMARY KEY,
    "PracticeID"   integer NOT NULL,
    "FunctionName" text NOT NULL,
    "StartDate"    timestamp NOT NULL DEFAULT now(),
    "EndDate"      timestamp
);

-- What the desktop client and the extraction service report about themselves (CreateDesktopDetail,
-- CreateServiceDetail), and the debug messages of WriteDebugMessage.
CREATE TABLE IF NOT EXISTS "AUDIT"."DesktopDetail" (
    "ID"                      serial PRIMARY KEY,
    "PracticeID"              integer NOT NULL,
    "PCName"                  text,
    "GPID"                    integer,
    "Version"                 text,
    "Session"                 text,
    "PracticeSoftwareVersion" text,
    "SqlServer"               text,
    "SqlDatabase"             text,
    "SqlUser"                 text,
    "WindowsUser"             text,
    "WindowsVersion"          text,
    "DotNetCoreVersion"       text,
    "DotNetFrameworkVersion"  text,
    "CreatedDate"             timestamp NOT NULL DEFAULT now()
);

CREATE TABLE IF NOT EXISTS "AUDIT"."ServiceDetail" (
    "ID"                      serial PRIMARY KEY,
    "PracticeID"              integer NOT NULL,
    "Service"                 text,
    "Version"                 text,
    "MachineName"             text,
    "Session"                 text,
    "PracticeSoftwareVersion" text,
    "SqlServer"               text,
    "SqlDatabase"             text,
    "SqlUser"                 text,
    "WindowsUser"             text,
    "WindowsVersion"          text,
    "DotNetCoreVersion"       text,
    "DotNetFrameworkVersion"  text,
    "CreatedDate"             timestamp NOT NULL DEFAULT now()
);

CREATE TABLE IF NOT EXISTS "AUDIT"."DebugDetail" (
    "ID"          serial PRIMARY KEY,
    "Message"     text,
    "CreatedDate" timestamp NOT NULL DEFAULT now()
);

-- AUDIT.vwPracticeExtractedDetail: the payload audit rows as AuditPracticeExtractionPayload reads
-- them. DataAvailable: a payload was kept (the practice audits its extracts); ErrorsExist: the
-- extractor reported errors. Missing counts and times read as 0.
CREATE VIEW "AUDIT"."vwPracticeExtractedDetail" AS
SELECT a."ID", a."PracticeID", p."OrganisationName"::text AS "PracticeName", a."ExtractionDate",
       coalesce(a."PayloadJson", '') <> '' AS "DataAvailable",
       coalesce(a."Errors", '') <> '' AS "ErrorsExist",
       coalesce(a."ExtractRecordCount", 0) AS "ExtractRecordCount",
       coalesce(a."ExtractPollingPeriod", 0) AS "ExtractPollingPeriod",
       coalesce(a."LocalDatabaseProcessingTime", '00:00') AS "LocalDatabaseProcessingTime",
       coalesce(a."CompressionTime", '00:00') AS "CompressionTime",
       coalesce(a."TransferTime", '00:00') AS "TransferTime",
       coalesce(a."DecompressionTime", '00:00') AS "DecompressionTime",
       coalesce(a."ExtractionProcessingTime", '00:00') AS "ExtractionProcessingTime",
       coalesce(a."ProcessingTime", '00:00') AS "ProcessingTime",
       coalesce(a."APITotalTime", '00:00') AS "APITotalTime",
       coalesce(a."NumberOfRecordsExtracted", 0) AS "NumberOfRecordsExtracted",
       coalesce(a."NumberOfRecordsProcessed", 0) AS "NumberOfRecordsProcessed",
       coalesce(a."CompressedSize", 0) AS "CompressedSize",
       coalesce(a."UnCompressedSize", 0) AS "UnCompressedSize"
FROM "AUDIT"."PracticeExtractionPayload" a
LEFT JOIN "dbo"."Practice" p ON p."PracticeID" = a."PracticeID";

-- EXEC [AUDIT].[GetPracticeExtractedDetails] @PracticeID, @StartDate: the practice's rows from
-- StartDate on, newest first.
CREATE FUNCTION "AUDIT"."GetPracticeExtractedDetails"("PracticeID" integer, "StartDate" timestamp)
RETURNS SETOF "AUDIT"."vwPracticeExtractedDetail"
LANGUAGE sql STABLE AS $$
SELECT * FROM "AUDIT"."vwPracticeExtractedDetail" v
WHERE v."PracticeID" = "GetPracticeExtractedDetails"."PracticeID"
  AND v."ExtractionDate" >= "GetPracticeExtractedDetails"."StartDate"
ORDER BY v."ExtractionDate" DESC, v."ID" DESC;
$$;

-- EXEC [AUDIT].[GetPracticeExtractedPayloadDetail] @ID -> ExtractAuditPayloadDetail.
CREATE VIEW "AUDIT"."vwPracticeExtractedPayloadDetail" AS
SELECT a."ID", a."ExtractionDate", a."PayloadJson"
FROM "AUDIT"."PracticeExtractionPayload" a;

CREATE FUNCTION "AUDIT"."GetPracticeExtractedPayloadDetail"("ID" integer)
RETURNS SETOF "AUDIT"."vwPracticeExtractedPayloadDetail"
LANGUAGE sql STABLE AS $$
SELECT * FROM "AUDIT"."vwPracticeExtractedPayloadDetail" v
WHERE v."ID" = "GetPracticeExtractedPayloadDetail"."ID";
$$;

-- EXEC [AUDIT].[GetPracticeExtractedPayloadErrorDetail] @ID -> ExtractAuditPayloadErrorDetail: one
-- row per error of the payload (the stored Errors are the extractor's errors joined by ',').
CREATE FUNCTION "AUDIT"."GetPracticeExtractedPayloadErrorDetail"("ID" integer)
RETURNS TABLE("ExtractionDate" timestamp, "Detail" text)
LANGUAGE sql STABLE AS $$
SELECT a."ExtractionDate", e."Detail"
FROM "AUDIT"."PracticeExtractionPayload" a
CROSS JOIN LATERAL unnest(string_to_array(a."Errors", ',')) WITH ORDINALITY AS e ("Detail", "N")
WHERE a."ID" = "GetPracticeExtractedPayloadErrorDetail"."ID"
  AND e."Detail" <> ''
ORDER BY e."N";
$$;

-- AUDIT.vwPracticeExtractionDetail (ExtractPracticeExtractionDetailModel): each active practice's
-- stopped flag, last extraction and record counts over all tables (the initial counts the
-- extractor reported, the records stored here).
CREATE VIEW "AUDIT"."vwPracticeExtractionDetail" AS
SELECT p."PracticeID", p."OrganisationName"::text AS "PracticeName", p."Stopped", p."LastRun",
       coalesce((SELECT sum(c."InitialRecordCount") FROM "API"."PracticeRecordCount" c
                 WHERE c."PracticeID" = p."PracticeID"), 0)::integer AS "InitialRecordCount",
       coalesce((SELECT sum(c."CurrentRecordCount") FROM "API"."PracticeRecordCount" c
                 WHERE c."PracticeID" = p."PracticeID"), 0)::integer AS "CurrentRecordCount"
FROM "dbo"."Practice" p
WHERE NOT p."IsDeleted";

-- EXEC [AUDIT].[GetPracticeExtractionDetails] @PracticeID
CREATE FUNCTION "AUDIT"."GetPracticeExtractionDetails"("PracticeID" integer)
RETURNS SETOF "AUDIT"."vwPracticeExtractionDetail"
LANGUAGE sql STABLE AS $$
SELECT * FROM "AUDIT"."vwPracticeExtractionDetail" v
WHERE v."PracticeID" = "GetPracticeExtractionDetails"."PracticeID";
$$;

-- EXEC [AUDIT].[GetPracticeExtractionDetailsByPHN] @PHNID: every practice of the PHN.
CREATE FUNCTION "AUDIT"."GetPracticeExtractionDetailsByPHN"("PHNID" integer)
RETURNS SETOF "AUDIT"."vwPracticeExtractionDetail"
LANGUAGE sql STABLE AS $$
SELECT v.*
FROM "AUDIT"."vwPracticeExtractionDetail" v
JOIN "dbo"."Practice" p ON p."PracticeID" = v."PracticeID"
WHERE p."PHNID" = "GetPracticeExtractionDetailsByPHN"."PHNID"
ORDER BY v."PracticeName", v."PracticeID";
$$;

-- AUDIT.vwPracticeWebJob (PracticeFunctionDetailModel): the web-job runs of active practices.
CREATE VIEW "AUDIT"."vwPracticeWebJob" AS
SELECT w."ID", w."PracticeID", p."OrganisationName"::text AS "PracticeName", w."FunctionName",
       w."StartDate", w."EndDate"
FROM "AUDIT"."PracticeWebJob" w
JOIN "dbo"."Practice" p ON p."PracticeID" = w."PracticeID"
WHERE NOT p."IsDeleted";

-- EXEC [AUDIT].[GetPracticeWebJobsDetailsByPHN] @phnID: the runs of the PHN's practices, newest first.
CREATE FUNCTION "AUDIT"."GetPracticeWebJobsDetailsByPHN"("PHNID" integer)
RETURNS SETOF "AUDIT"."vwPracticeWebJob"
LANGUAGE sql STABLE AS $$
SELECT v.*
FROM "AUDIT"."vwPracticeWebJob" v
JOIN "dbo"."Practice" p ON p."PracticeID" = v."PracticeID"
WHERE p."PHNID" = "GetPracticeWebJobsDetailsByPHN"."PHNID"
ORDER BY v."StartDate" DESC, v."ID" DESC;
$$;

-- EXEC [AUDIT].[GetPracticeWebJobsDetails] @PracticeID (GetAuditFunctionDetails): one practice's runs.
CREATE FUNCTION "AUDIT"."GetPracticeWebJobsDetails"("PracticeID" integer)
RETURNS SETOF "AUDIT"."vwPracticeWebJob"
LANGUAGE sql STABLE AS $$
SELECT * FROM "AUDIT"."vwPracticeWebJob" v
WHERE v."PracticeID" = "GetPracticeWebJobsDetails"."PracticeID"
ORDER BY v."StartDate" DESC, v."ID" DESC;
$$;

-- EXEC [AUDIT].[CreateDebugDetail] @Message
CREATE FUNCTION "AUDIT"."CreateDebugDetail"("Message" text DEFAULT NULL)
RETURNS void
LANGUAGE sql AS $$
INSERT INTO "AUDIT"."DebugDetail" ("Message") VALUES ("CreateDebugDetail"."Message");
$$;

-- EXEC [AUDIT].[CreateDesktopDetail] @PracticeID, @PCName, @GPID, @Version, @Session,
-- @PracticeSoftwareVersion, @SqlServer, @SqlDatabase, @SqlUser, @WindowsUser, @WindowsVersion,
-- @DotNetCoreVersion, @DotNetFrameworkVersion (a null model string arrives as "not supplied").
CREATE FUNCTION "AUDIT"."CreateDesktopDetail"(
    "PracticeID" integer,
    "PCName" text DEFAULT NULL,
    "GPID" integer DEFAULT NULL,
    "Version" text DEFAULT NULL,
    "Session" text DEFAULT NULL,
    "PracticeSoftwareVersion" text DEFAULT NULL,
    "SqlServer" text DEFAULT NULL,
    "SqlDatabase" text DEFAULT NULL,
    "SqlUser" text DEFAULT NULL,
    "WindowsUser" text DEFAULT NULL,
    "WindowsVersion" text DEFAULT NULL,
    "DotNetCoreVersion" text DEFAULT NULL,
    "DotNetFrameworkVersion" text DEFAULT NULL)
RETURNS void
LANGUAGE sql AS $$
INSERT INTO "AUDIT"."DesktopDetail" (
    "PracticeID", "PCName", "GPID", "Version", "Session", "PracticeSoftwareVersion", "SqlServer",
    "SqlDatabase", "SqlUser", "WindowsUser", "WindowsVersion", "DotNetCoreVersion", "DotNetFrameworkVersion")
VALUES (
    "CreateDesktopDetail"."PracticeID", "CreateDesktopDetail"."PCName", "CreateDesktopDetail"."GPID",
    "CreateDesktopDetail"."Version", "CreateDesktopDetail"."Session",
    "CreateDesktopDetail"."PracticeSoftwareVersion", "CreateDesktopDetail"."SqlServer",
    "CreateDesktopDetail"."SqlDatabase", "CreateDesktopDetail"."SqlUser",
    "CreateDesktopDetail"."WindowsUser", "CreateDesktopDetail"."WindowsVersion",
    "CreateDesktopDetail"."DotNetCoreVersion", "CreateDesktopDetail"."DotNetFrameworkVersion");
$$;

-- EXEC [AUDIT].[CreateServiceDetail] @PracticeID, @Service, @Version, @MachineName, @Session,
-- @PracticeSoftwareVersion, @SqlServer, @SqlDatabase, @SqlUser, @WindowsUser, @WindowsVersion,
-- @DotNetCoreVersion, @DotNetFrameworkVersion
CREATE FUNCTION "AUDIT"."CreateServiceDetail"(
    "PracticeID" integer,
    "Service" text DEFAULT NULL,
    "Version" text DEFAULT NULL,
    "MachineName" text DEFAULT NULL,
    "Session" text DEFAULT NULL,
    "PracticeSoftwareVersion" text DEFAULT NULL,
    "SqlServer" text DEFAULT NULL,
    "SqlDatabase" text DEFAULT NULL,
    "SqlUser" text DEFAULT NULL,
    "WindowsUser" text DEFAULT NULL,
    "WindowsVersion" text DEFAULT NULL,
    "DotNetCoreVersion" text DEFAULT NULL,
    "DotNetFrameworkVersion" text DEFAULT NULL)
RETURNS void
LANGUAGE sql AS $$
INSERT INTO "AUDIT"."ServiceDetail" (
    "PracticeID", "Service", "Version", "MachineName", "Session", "PracticeSoftwareVersion", "SqlServer",
    "SqlDatabase", "SqlUser", "WindowsUser", "WindowsVersion", "DotNetCoreVersion", "DotNetFrameworkVersion")
VALUES (
    "CreateServiceDetail"."PracticeID", "CreateServiceDetail"."Service", "CreateServiceDetail"."Version",
    "CreateServiceDetail"."MachineName", "CreateServiceDetail"."Session",
    "CreateServiceDetail"."PracticeSoftwareVersion", "CreateServiceDetail"."SqlServer",
    "CreateServiceDetail"."SqlDatabase", "CreateServiceDetail"."SqlUser",
    "CreateServiceDetail"."WindowsUser", "CreateServiceDetail"."WindowsVersion",
    "CreateServiceDetail"."DotNetCoreVersion", "CreateServiceDetail"."DotNetFrameworkVersion");
$$;
