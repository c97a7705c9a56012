-- Point-of-care alerts (job 12) and reports for practices (job 13): the alert log and what hangs
-- off it (responses, GP URLs selected, HL7 messages), per-GP alert exclusions, medication-safety
-- notifications, report content per practice, report responses, per-user report exclusions and
-- the patients a report lists; and the procedures ApiContext calls for them (notes/CONVENTIONS.md).
-- Other files' tables read or written here (no foreign keys to them): dbo.Practice, dbo.PHN,
-- PS.Patient (000), Reports.PracticeReport / ReportFrequency (300: a report is available to a
-- practice while it has a PracticeReport row), Ref.Report / ReportType / ReportPriority /
-- ReportGroup / ReportKeyword (600), Ref.AlertRule (700), Ref.Keyword (800).
-- PatientID columns hold the platform ID of PS.Patient ("ID"); GPID is the practitioner's ID in
-- the practice software, as the point-of-care client sends it.
SET check_function_bodies = off;
SET client_min_messages = warning;

-- ---------------------------------------------------------------------------------------------
-- Alerts: tables
-- ---------------------------------------------------------------------------------------------

-- Alerts raised for a practice's patient when a drug is prescribed: the rule that fired (its
-- message and recommendation are the rule's) and the chart it carries. ParametersString holds
-- the chart's seven '|'-separated fields (type|name|columns|patient id placeholder|x axis|y axis|
-- normal range), ChartData alternating date|value pairs (see ApiProfile).
CREATE TABLE IF NOT EXISTS "Alerts"."AlertLog" (
    "ID"               serial PRIMARY KEY,
    "PracticeID"       integer NOT NULL,
    "PatientID"        integer NOT NULL,
    "DrugNumber"       integer NOT NULL,
    "AlertRuleID"      integer NOT NULL,
    "ParametersString" text,
    "ChartData"        text,
    "CreatedDate"      timestamp NOT NULL DEFAULT now()
);
CREATE INDEX IF NOT EXISTS "IX_AlertLog_Patient" ON "Alerts"."AlertLog" ("PracticeID", "PatientID", "DrugNumber");

-- The GP's response to an alert ([API].[UpdateAlertResponse]): one per alert, the latest wins.
-- ActionID is a Ref.AlertGPAction row.
CREATE TABLE IF NOT EXISTS "Alerts"."AlertResponse" (
    "ID"          serial PRIMARY KEY,
    "AlertLogID"  integer NOT NULL UNIQUE REFERENCES "Alerts"."AlertLog" ("ID"),
    "ActionID"    integer NOT NULL,
    "GPComment"   text,
    "CreatedDate" timestamp NOT NULL DEFAULT now(),
    "UpdatedDate" timestamp
);

-- Links the GP opened from an alert ([Alerts].[SetGPURLSelected]).
CREATE TABLE IF NOT EXISTS "Alerts"."GPURLSelected" (
    "ID"          serial PRIMARY KEY,
    "AlertLogID"  integer NOT NULL REFERENCES "Alerts"."AlertLog" ("ID"),
    "URL"         text NOT NULL,
    "CreatedDate" timestamp NOT NULL DEFAULT now()
);

-- HL7 messages made for a patient ([Alerts].[CreateHL7Message]).
CREATE TABLE IF NOT EXISTS "Alerts"."HL7Message" (
    "ID"          serial PRIMARY KEY,
    "PracticeID"  integer NOT NULL,
    "PatientID"   integer NOT NULL,
    "Addressee"   text NOT NULL,
    "Comment"     text,
    "Country"     varchar(2) NOT NULL,
    "HL7Payload"  text NOT NULL,
    "CreatedDate" timestamp NOT NULL DEFAULT now()
);

-- A GP's status for an alert rule at a practice ([API].[UpdateStaffAlertStatus]); OptOut = the
-- rule's alerts are not shown to that GP.
CREATE TABLE IF NOT EXISTS "Alerts"."StaffAlertStatus" (
    "PracticeID"  integer NOT NULL,
    "GPID"        integer NOT NULL,
    "AlertRuleID" integer NOT NULL,
    "OptOut"      boolean NOT NULL,
    "UpdatedDate" timestamp NOT NULL DEFAULT now(),
    PRIMARY KEY ("PracticeID", "GPID", "AlertRuleID")
);

-- Patients with a medication-safety issue found by an alert rule, waiting for the notification
-- (the rule's MedicationSafetyNotificationMessage) to be sent to their GP.
CREATE TABLE IF NOT EXISTS "PS"."PatientMedicationSafetyIssue" (
    "ID"               serial PRIMARY KEY,
    "PracticeID"       integer NOT NULL,
    "PatientID"        integer NOT NULL,
    "GPID"             integer NOT NULL,
    "AlertRuleID"      integer NOT NULL,
    "CreatedDate"      timestamp NOT NULL DEFAULT now(),
    "NotificationSent" boolean NOT NULL DEFAULT false,
    "NotificationDate" timestamp
);

-- ---------------------------------------------------------------------------------------------
-- Reports: tables
-- ---------------------------------------------------------------------------------------------

-- Report content produced for a practice: practice-wide (GPID NULL) or for one GP.
CREATE TABLE IF NOT EXISTS "Reports"."ReportData" (
    "ID"            serial PRIMARY KEY,
    "PracticeID"    integer NOT NULL,
    "ReportID"      integer NOT NULL,
    "GPID"          integer,
    "ReportContent" text NOT NULL,
    "CreatedDate"   timestamp NOT NULL DEFAULT now()
);
CREATE INDEX IF NOT EXISTS "IX_ReportData_Report" ON "Reports"."ReportData" ("PracticeID", "ReportID");

-- A GP's response to report content ([API].[CreateReportResponse]).
CREATE TABLE IF NOT EXISTS "Reports"."ReportResponse" (
    "ID"           serial PRIMARY KEY,
    "ReportDataID" integer NOT NULL REFERENCES "Reports"."ReportData" ("ID"),
    "GPID"         integer NOT NULL,
    "ActionID"     integer NOT NULL,
    "Comment"      text,
    "CreatedDate"  timestamp NOT NULL DEFAULT now()
);

-- A user's status for a report ([API].[UpdateUserReportStatus]); OptOut = excluded.
CREATE TABLE IF NOT EXISTS "Reports"."UserReportStatus" (
    "UserGUID"    uuid NOT NULL,
    "ReportID"    integer NOT NULL,
    "OptOut"      boolean NOT NULL,
    "UpdatedDate" timestamp NOT NULL DEFAULT now(),
    PRIMARY KEY ("UserGUID", "ReportID")
);

-- The patients a practice's report lists (its regular cohort). PatientContactedUID identifies
-- the entry when the GP marks the patient as contacted.
CREATE TABLE IF NOT EXISTS "Reports"."ReportPatient" (
    "ID"                  serial PRIMARY KEY,
    "PracticeID"          integer NOT NULL,
    "ReportID"            integer NOT NULL,
    "PatientID"           integer NOT NULL,
    "PatientContactedUID" uuid NOT NULL UNIQUE DEFAULT gen_random_uuid(),
    "Contacted"           boolean NOT NULL DEFAULT false,
    "ContactedDate"       timestamp,
    "CreatedDate"         timestamp NOT NULL DEFAULT now()
);
CREATE INDEX IF NOT EXISTS "IX_ReportPatient_Report" ON "Reports"."ReportPatient" ("PracticeID", "ReportID");

-- PS.udtPatientEID (FullStreamingPatientEIDRecord.cs)
DO $$
BEGIN
    IF NOT EXISTS (SELECT 1 FROM pg_type t JOIN pg_namespace n ON n.oid = t.typnamespace
                   WHERE n.nspname = 'PS' AND t.typname = 'udtPatientEID') THEN
        CREATE TYPE "PS"."udtPatientEID" AS ("EID" varchar(50));
    END IF;
END
$$;

-- ---------------------------------------------------------------------------------------------
-- Alerts: procedures
-- ---------------------------------------------------------------------------------------------

-- The alerts logged for the patient (by EID at the practice) and drug, leaving out deleted rules
-- and rules the GP opted out of at the practice. None left: one row with the message 'OK' and
-- LogID 0 (AlertModel.Ok).
DROP FUNCTION IF EXISTS "API"."GetMedicationAlert";
CREATE FUNCTION "API"."GetMedicationAlert"("EID" text, "PracticeID" integer, "DrugNumber" integer, "GPID" integer)
RETURNS TABLE("AlertMessage" text, "AlertRecommendation" text, "ChartData" text, "LogID" integer,
              "ParametersString" text)
LANGUAGE sql STABLE AS $$
    WITH a AS (
        SELECT r."AlertMessage"::text, r."AlertRecommendation"::text, l."ChartData", l."ID" AS "LogID",
               l."ParametersString"
        FROM "Alerts"."AlertLog" l
        JOIN "PS"."Patient" p ON p."ID" = l."PatientID"
        JOIN "Ref"."AlertRule" r ON r."ID" = l."AlertRuleID"
        WHERE l."PracticeID" = "GetMedicationAlert"."PracticeID"
          AND p."PracticeID" = "GetMedicationAlert"."PracticeID"
          AND p."EID" = "GetMedicationAlert"."EID"
          AND l."DrugNumber" = "GetMedicationAlert"."DrugNumber"
          AND r."IsDeleted" IS NOT TRUE
          AND NOT EXISTS (SELECT 1 FROM "Alerts"."StaffAlertStatus" s
                          WHERE s."PracticeID" = "GetMedicationAlert"."PracticeID"
                            AND s."GPID" = "GetMedicationAlert"."GPID"
                            AND s."AlertRuleID" = l."AlertRuleID"
                            AND s."OptOut")
    )
    SELECT * FROM a
    UNION ALL
    SELECT 'OK', NULL, NULL, 0, NULL WHERE NOT EXISTS (SELECT 1 FROM a)
    ORDER BY "LogID";
$$;

-- Records (or replaces) the GP's action and comment for the alert @ID. An unknown alert fails.
DROP FUNCTION IF EXISTS "API"."UpdateAlertResponse";
CREATE FUNCTION "API"."UpdateAlertResponse"("ID" integer, "ActionID" integer, "GPComment" text DEFAULT NULL)
RETURNS void LANGUAGE sql AS $$
    INSERT INTO "Alerts"."AlertResponse" ("AlertLogID", "ActionID", "GPComment")
    VALUES ($1, $2, $3)
    ON CONFLICT ("AlertLogID") DO UPDATE
        SET "ActionID" = EXCLUDED."ActionID", "GPComment" = EXCLUDED."GPComment", "UpdatedDate" = now();
$$;

-- Records that the GP opened @URL from the alert @ID. An unknown alert fails.
DROP FUNCTION IF EXISTS "Alerts"."SetGPURLSelected";
CREATE FUNCTION "Alerts"."SetGPURLSelected"("ID" integer, "URL" text)
RETURNS void LANGUAGE sql AS $$
    INSERT INTO "Alerts"."GPURLSelected" ("AlertLogID", "URL") VALUES ($1, $2);
$$;

-- An HL7 v2.3.1 referral (REF^I12) about the practice's patient (@PatientID = the practice
-- software's patient ID) for @Addressee, carrying @Comment; segments end with a carriage return,
-- text fields are HL7-escaped. Stored, and returned with its country. An unknown patient fails.
DROP FUNCTION IF EXISTS "Alerts"."CreateHL7Message";
CREATE FUNCTION "Alerts"."CreateHL7Message"("PracticeID" integer, "PatientID" integer, "Addressee" text,
                                            "Comment" text DEFAULT NULL)
RETURNS TABLE("Country" text, "HL7Payload" text)
LANGUAGE plpgsql AS $$
DECLARE
    v_patient  integer;
    v_eid      text;
    v_practice text;
    v_id       integer;
    v_payload  text;
BEGIN
    SELECT p."ID", p."EID" INTO v_patient, v_eid
    FROM "PS"."Patient" p
    WHERE p."PracticeID" = $1 AND p."PatientID" = $2;
    IF v_patient IS NULL THEN
        RAISE EXCEPTION 'Patient % was not found for practice %.', $2, $1;
    END IF;
    SELECT pr."Abbreviation" INTO v_practice FROM "dbo"."Practice" pr WHERE pr."PracticeID" = $1;

    INSERT INTO "Alerts"."HL7Message" ("PracticeID", "PatientID", "Addressee", "Comment", "Country", "HL7Payload")
    VALUES ($1, v_patient, $3, $4, 'AU', '')
    RETURNING "ID" INTO v_id;

    v_payload := 'MSH|^~\&|LanraTec|' || "Alerts"."HL7Escape"(v_practice) || '|'
                 || "Alerts"."HL7Escape"($3) || '||' || to_char(now(), 'YYYYMMDDHH24MISS')
                 || '||REF^I12|' || v_id || '|P|2.3.1' || chr(13)
                 || 'PID|1||' || "Alerts"."HL7Escape"(v_eid) || chr(13)
                 || 'NTE|1||' || "Alerts"."HL7Escape"($4) || chr(13);
    UPDATE "Alerts"."HL7Message" SET "HL7Payload" = v_payload WHERE "ID" = v_id;

    RETURN QUERY SELECT 'AU'::text, v_payload;
END
$$;

-- HL7 escape sequences for the delimiters (the escape character first); NULL gives ''.
DROP FUNCTION IF EXISTS "Alerts"."HL7Escape";
CREATE FUNCTION "Alerts"."HL7Escape"("Value" text)
RETURNS text LANGUAGE sql IMMUTABLE AS $$
    SELECT replace(replace(replace(replace(replace(coalesce($1, ''),
           '\', '\E\'), '|', '\F\'), '^', '\S\'), '&', '\T\'), '~', '\R\');
$$;

-- Marks the report patient entry @PatientContactedUID as contacted. An unknown entry fails.
DROP FUNCTION IF EXISTS "API"."MarkPatientAsContacted";
CREATE FUNCTION "API"."MarkPatientAsContacted"("PatientContactedUID" uuid)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    UPDATE "Reports"."ReportPatient" SET "Contacted" = true, "ContactedDate" = now()
    WHERE "ReportPatient"."PatientContactedUID" = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'Patient contact % was not found.', $1;
    END IF;
END
$$;

-- The alert rules the GP has set a status for at the practice (AlertStatus = opted out),
-- deleted rules left out.
DROP FUNCTION IF EXISTS "API"."GetAlertExclusions";
CREATE FUNCTION "API"."GetAlertExclusions"("PracticeID" integer, "GPID" integer)
RETURNS TABLE("AlertID" integer, "AlertStatus" boolean, "RuleName" text)
LANGUAGE sql STABLE AS $$
    SELECT r."ID", s."OptOut", r."RuleName"::text
    FROM "Alerts"."StaffAlertStatus" s
    JOIN "Ref"."AlertRule" r ON r."ID" = s."AlertRuleID"
    WHERE s."PracticeID" = $1 AND s."GPID" = $2 AND r."IsDeleted" IS NOT TRUE
    ORDER BY r."RuleName", r."ID";
$$;

-- Sets the GP's status (true = opted out) for an alert rule at the practice.
DROP FUNCTION IF EXISTS "API"."UpdateStaffAlertStatus";
CREATE FUNCTION "API"."UpdateStaffAlertStatus"("GPID" integer, "PracticeID" integer, "AlertRuleID" integer, "Status" boolean)
RETURNS void LANGUAGE sql AS $$
    INSERT INTO "Alerts"."StaffAlertStatus" ("PracticeID", "GPID", "AlertRuleID", "OptOut")
    VALUES ($2, $1, $3, $4)
    ON CONFLICT ("PracticeID", "GPID", "AlertRuleID") DO UPDATE
        SET "OptOut" = EXCLUDED."OptOut", "UpdatedDate" = now();
$$;

-- The practice's medication-safety issues whose notification has not been sent yet, with the
-- patient's EID and the rule's notification message.
DROP FUNCTION IF EXISTS "PS"."GetPatientsWithMedicationSafetyIssues";
CREATE FUNCTION "PS"."GetPatientsWithMedicationSafetyIssues"("PracticeID" integer)
RETURNS TABLE("ID" integer, "EID" text, "GPID" integer, "NotificationMessage" text)
LANGUAGE sql STABLE AS $$
    SELECT m."ID", p."EID"::text, m."GPID", r."MedicationSafetyNotificationMessage"::text
    FROM "PS"."PatientMedicationSafetyIssue" m
    JOIN "PS"."Patient" p ON p."ID" = m."PatientID"
    JOIN "Ref"."AlertRule" r ON r."ID" = m."AlertRuleID"
    WHERE m."PracticeID" = $1 AND m."NotificationSent" = false
    ORDER BY m."ID";
$$;

-- Marks the issue's notification as sent.
DROP FUNCTION IF EXISTS "PS"."UpdatePatientsWithMedicationSafetyIssueRecord";
CREATE FUNCTION "PS"."UpdatePatientsWithMedicationSafetyIssueRecord"("ID" integer)
RETURNS void LANGUAGE sql AS $$
    UPDATE "PS"."PatientMedicationSafetyIssue" SET "NotificationSent" = true, "NotificationDate" = now()
    WHERE "PatientMedicationSafetyIssue"."ID" = $1;
$$;

-- ---------------------------------------------------------------------------------------------
-- Reports: procedures
-- ---------------------------------------------------------------------------------------------

-- Report definitions with their type, priority, group and keywords (comma-joined names), in the
-- columns of entity Report. A function, not a view: Ref.Report is created by a later file.
DROP FUNCTION IF EXISTS "Reports"."ReportDefinitions";
CREATE FUNCTION "Reports"."ReportDefinitions"()
RETURNS TABLE("ReportID" integer, "ReportTitle" text, "ReportDescription" text, "ReportText" text,
              "Colour" text, "IsDeleted" boolean, "ReportTypeID" integer, "Type" text,
              "ReportPriorityID" integer, "Priority" text, "PriorityDescription" text,
              "ReportGroupID" integer, "Group" text, "GroupDescription" text, "Keywords" text,
              "CreatedBy" text, "CreatedDate" timestamp, "UpdatedBy" text, "UpdatedDate" timestamp)
LANGUAGE sql STABLE AS $$
    SELECT r."ID", r."ReportTitle"::text, r."ReportDescription"::text, r."ReportText"::text,
           r."Colour"::text, r."IsDeleted", r."ReportTypeID", t."Type"::text, r."ReportPriorityID",
           pr."Priority"::text, pr."Description"::text, r."ReportGroupID",
           g."Name"::text, g."Description"::text,
           coalesce((SELECT string_agg(k."Name", ', ' ORDER BY k."Name")
                     FROM "Ref"."ReportKeyword" rk
                     JOIN "Ref"."Keyword" k ON k."ID" = rk."KeywordID"
                     WHERE rk."ReportID" = r."ID" AND rk."IsDeleted" IS NOT TRUE
                       AND k."IsDeleted" IS NOT TRUE), ''),
           r."CreatedBy"::text, r."CreatedDate", r."UpdatedBy"::text, r."UpdatedDate"
    FROM "Ref"."Report" r
    JOIN "Ref"."ReportType" t ON t."ID" = r."ReportTypeID"
    JOIN "Ref"."ReportPriority" pr ON pr."ID" = r."ReportPriorityID"
    JOIN "Ref"."ReportGroup" g ON g."ID" = r."ReportGroupID";
$$;

-- The (not deleted) reports made available to the practice.
DROP FUNCTION IF EXISTS "Reports"."GetReportsAvailableForPractice";
CREATE FUNCTION "Reports"."GetReportsAvailableForPractice"("PracticeID" integer)
RETURNS TABLE("ReportID" integer, "ReportTitle" text, "ReportDescription" text, "ReportText" text,
              "Colour" text, "IsDeleted" boolean, "ReportTypeID" integer, "Type" text,
              "ReportPriorityID" integer, "Priority" text, "PriorityDescription" text,
              "ReportGroupID" integer, "Group" text, "GroupDescription" text, "Keywords" text,
              "CreatedBy" text, "CreatedDate" timestamp, "UpdatedBy" text, "UpdatedDate" timestamp)
LANGUAGE sql STABLE AS $$
    SELECT d.*
    FROM "Reports"."ReportDefinitions"() d
    JOIN "Reports"."PracticeReport" pr ON pr."ReportID" = d."ReportID"
    WHERE pr."PracticeID" = $1 AND d."IsDeleted" IS NOT TRUE
    ORDER BY d."ReportTitle", d."ReportID";
$$;

-- The (not deleted) reports available to any active practice of the PHN whose AD group is
-- @PHNUID, each once.
DROP FUNCTION IF EXISTS "Reports"."GetReportsAvailableForPracticeSupport";
CREATE FUNCTION "Reports"."GetReportsAvailableForPracticeSupport"("PHNUID" uuid)
RETURNS TABLE("ReportID" integer, "ReportTitle" text, "ReportDescription" text, "ReportText" text,
              "Colour" text, "IsDeleted" boolean, "ReportTypeID" integer, "Type" text,
              "ReportPriorityID" integer, "Priority" text, "PriorityDescription" text,
              "ReportGroupID" integer, "Group" text, "GroupDescription" text, "Keywords" text,
              "CreatedBy" text, "CreatedDate" timestamp, "UpdatedBy" text, "UpdatedDate" timestamp)
LANGUAGE sql STABLE AS $$
    SELECT d.*
    FROM "Reports"."ReportDefinitions"() d
    WHERE d."IsDeleted" IS NOT TRUE
      AND EXISTS (SELECT 1
                  FROM "Reports"."PracticeReport" pr
                  JOIN "dbo"."Practice" p ON p."PracticeID" = pr."PracticeID" AND p."IsDeleted" = false
                  JOIN "dbo"."PHN" h ON h."ID" = p."PHNID"
                  WHERE pr."ReportID" = d."ReportID" AND lower(h."ADGUID") = lower($1::text))
    ORDER BY d."ReportTitle", d."ReportID";
$$;

-- The latest content of the report for the practice: the GP's own (@GPID) before the
-- practice-wide one. Practice users get nothing for a report not available to the practice;
-- PHN users (@PHNUser) get it regardless.
DROP FUNCTION IF EXISTS "Reports"."GetReportContent";
CREATE FUNCTION "Reports"."GetReportContent"("PracticeID" integer, "ReportID" integer, "GPID" integer DEFAULT NULL,
                                             "PHNUser" boolean DEFAULT false)
RETURNS TABLE("ReportContent" text)
LANGUAGE sql STABLE AS $$
    SELECT d."ReportContent"
    FROM "Reports"."ReportData" d
    WHERE d."PracticeID" = $1 AND d."ReportID" = $2
      AND (d."GPID" IS NULL OR d."GPID" = $3)
      AND ($4 OR EXISTS (SELECT 1 FROM "Reports"."PracticeReport" pr
                         WHERE pr."PracticeID" = $1 AND pr."ReportID" = $2))
    ORDER BY (d."GPID" IS NULL), d."CreatedDate" DESC, d."ID" DESC
    LIMIT 1;
$$;

-- The latest practice-wide content of the report for the practice (practice support view).
DROP FUNCTION IF EXISTS "Reports"."GetPracticeSupportReportContent";
CREATE FUNCTION "Reports"."GetPracticeSupportReportContent"("PracticeID" integer, "ReportID" integer)
RETURNS TABLE("ReportContent" text)
LANGUAGE sql STABLE AS $$
    SELECT d."ReportContent"
    FROM "Reports"."ReportData" d
    WHERE d."PracticeID" = $1 AND d."ReportID" = $2 AND d."GPID" IS NULL
    ORDER BY d."CreatedDate" DESC, d."ID" DESC
    LIMIT 1;
$$;

-- The reports configured for the practice, deleted definitions included (IsDeleted), as
-- ReportModel names the columns.
DROP FUNCTION IF EXISTS "Reports"."GetReportsConfiguration";
CREATE FUNCTION "Reports"."GetReportsConfiguration"("PracticeID" integer)
RETURNS TABLE("ID" integer, "Title" text, "Description" text, "ReportText" text, "Colour" text,
              "ReportTypeID" integer, "Type" text, "ReportPriorityID" integer, "Priority" text,
              "PriorityDescription" text, "ReportGroupID" integer, "Group" text, "GroupDescription" text,
              "CreatedBy" text, "CreatedDate" timestamp, "UpdatedBy" text, "UpdatedDate" timestamp,
              "IsDeleted" boolean)
LANGUAGE sql STABLE AS $$
    SELECT d."ReportID", d."ReportTitle", d."ReportDescription", d."ReportText", d."Colour",
           d."ReportTypeID", d."Type", d."ReportPriorityID", d."Priority", d."PriorityDescription",
           d."ReportGroupID", d."Group", d."GroupDescription", d."CreatedBy", d."CreatedDate",
           d."UpdatedBy", d."UpdatedDate", d."IsDeleted"
    FROM "Reports"."ReportDefinitions"() d
    JOIN "Reports"."PracticeReport" pr ON pr."ReportID" = d."ReportID"
    WHERE pr."PracticeID" = $1
    ORDER BY d."ReportTitle", d."ReportID";
$$;

-- Makes the report available to the practice at the frequency (again: the frequency changes).
DROP FUNCTION IF EXISTS "Reports"."CreatePracticeReport";
CREATE FUNCTION "Reports"."CreatePracticeReport"("PracticeID" integer, "ReportID" integer, "ReportFrequencyID" integer)
RETURNS void LANGUAGE sql AS $$
    INSERT INTO "Reports"."PracticeReport" ("PracticeID", "ReportID", "ReportFrequencyID")
    VALUES ($1, $2, $3)
    ON CONFLICT ("PracticeID", "ReportID") DO UPDATE
        SET "ReportFrequencyID" = EXCLUDED."ReportFrequencyID", "UpdatedDate" = now();
$$;

-- Takes the report away from the practice.
DROP FUNCTION IF EXISTS "Reports"."DeletePracticeReport";
CREATE FUNCTION "Reports"."DeletePracticeReport"("PracticeID" integer, "ReportID" integer)
RETURNS void LANGUAGE sql AS $$
    DELETE FROM "Reports"."PracticeReport"
    WHERE "PracticeReport"."PracticeID" = $1 AND "PracticeReport"."ReportID" = $2;
$$;

-- Sets the user's status (true = opted out) for a report.
DROP FUNCTION IF EXISTS "API"."UpdateUserReportStatus";
CREATE FUNCTION "API"."UpdateUserReportStatus"("GUID" uuid, "ReportID" integer, "Status" boolean)
RETURNS void LANGUAGE sql AS $$
    INSERT INTO "Reports"."UserReportStatus" ("UserGUID", "ReportID", "OptOut")
    VALUES ($1, $2, $3)
    ON CONFLICT ("UserGUID", "ReportID") DO UPDATE
        SET "OptOut" = EXCLUDED."OptOut", "UpdatedDate" = now();
$$;

-- The reports the user has set a status for (ReportStatus = opted out), deleted reports left out.
DROP FUNCTION IF EXISTS "API"."GetReportExclusions";
CREATE FUNCTION "API"."GetReportExclusions"("GUID" uuid)
RETURNS TABLE("ReportID" integer, "ReportStatus" boolean, "ReportTitle" text)
LANGUAGE sql STABLE AS $$
    SELECT r."ID", s."OptOut", r."ReportTitle"::text
    FROM "Reports"."UserReportStatus" s
    JOIN "Ref"."Report" r ON r."ID" = s."ReportID"
    WHERE s."UserGUID" = $1 AND r."IsDeleted" IS NOT TRUE
    ORDER BY r."ReportTitle", r."ID";
$$;

-- Records the GP's action and comment on report content. Unknown content fails.
DROP FUNCTION IF EXISTS "API"."CreateReportResponse";
CREATE FUNCTION "API"."CreateReportResponse"("ReportDataID" integer, "GPID" integer, "ActionID" integer,
                                             "Comment" text DEFAULT NULL)
RETURNS void LANGUAGE sql AS $$
    INSERT INTO "Reports"."ReportResponse" ("ReportDataID", "GPID", "ActionID", "Comment")
    VALUES ($1, $2, $3, $4);
$$;

-- Removes the practice's patients with the given EIDs from the report's patient list.
DROP FUNCTION IF EXISTS "API"."RemovePatientsFromReportPatient";
CREATE FUNCTION "API"."RemovePatientsFromReportPatient"("PracticeID" integer, "ReportID" integer, "PatientEIDs" jsonb)
RETURNS void LANGUAGE sql AS $$
    DELETE FROM "Reports"."ReportPatient" rp
    USING "PS"."Patient" p
    WHERE p."ID" = rp."PatientID"
      AND rp."PracticeID" = $1 AND rp."ReportID" = $2 AND p."PracticeID" = $1
      AND p."EID" IN (SELECT e."EID" FROM jsonb_populate_recordset(NULL::"PS"."udtPatientEID", $3) e);
$$;
