#!/usr/bin/env bash
# Puts the example's rows into the stand-ins, then builds and runs the example under Mono.
# Run it through the stand-ins' script: bash stubs/start.sh bash example/run.sh
set -euo pipefail
cd "$(dirname "$0")"
sql() { psql -X -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p "${PGSTUB_PORT:-55432}" -U postgres -d "$1"; }

# A practice's Best Practice database: two doctors and three patients.
sql BestPractice <<'SQL'
INSERT INTO "dbo"."USERS" ("USERID", "FirstName", "Surname", "GROUPCODE", "RecordStatus") VALUES
    (501, 'Maria', 'Lopez', 3, 1), (502, 'Tom', 'Nguyen', 4, 1) ON CONFLICT DO NOTHING;
INSERT INTO "dbo"."Patients" ("InternalID", "FirstName", "Surname", "SexCode", "PatientStatus", "DOB") VALUES
    (9001, 'Ann', 'Lee', 1, 1, '1950-04-02'), (9002, 'Ben', 'Kay', 2, 1, '1972-11-30'),
    (9003, 'Cat', 'Moss', 1, 1, '1991-07-15') ON CONFLICT DO NOTHING;
SQL

# The platform: the practice, and one report made available to it.
sql Api <<'SQL'
INSERT INTO "dbo"."PHN" ("PHNName", "ADGUID") SELECT 'Example PHN', 'example-phn'
    WHERE NOT EXISTS (SELECT 1 FROM "dbo"."PHN" WHERE "PHNName" = 'Example PHN');
INSERT INTO "Ref"."PostCode" ("Code", "Suburb") SELECT '2000', 'Example'
    WHERE NOT EXISTS (SELECT 1 FROM "Ref"."PostCode" WHERE "Suburb" = 'Example');
INSERT INTO "dbo"."Practice" ("OrganisationName", "Abbreviation", "PHNID", "PracticeSoftwareID", "PostCodeID")
    SELECT 'Example Practice', 'EXAMPLE', (SELECT "ID" FROM "dbo"."PHN" WHERE "PHNName" = 'Example PHN'), 1,
           (SELECT "ID" FROM "Ref"."PostCode" WHERE "Suburb" = 'Example')
    WHERE NOT EXISTS (SELECT 1 FROM "dbo"."Practice" WHERE "Abbreviation" = 'EXAMPLE');
INSERT INTO "Ref"."ReportType" ("Type", "CreatedBy", "CreatedDate") SELECT 'Chronic disease', 'example', now()
    WHERE NOT EXISTS (SELECT 1 FROM "Ref"."ReportType" WHERE "Type" = 'Chronic disease');
INSERT INTO "Ref"."Report" ("ReportTitle", "ReportDescription", "ReportTypeID", "ReportPriorityID", "ReportGroupID", "CreatedBy", "CreatedDate")
    SELECT 'Diabetes without HbA1c', 'Patients with diabetes and no HbA1c in a year',
           (SELECT "ID" FROM "Ref"."ReportType" WHERE "Type" = 'Chronic disease'), 1, 1, 'example', now()
    WHERE NOT EXISTS (SELECT 1 FROM "Ref"."Report" WHERE "ReportTitle" = 'Diabetes without HbA1c');
INSERT INTO "Reports"."PracticeReport" ("PracticeID", "ReportID", "ReportFrequencyID")
    SELECT (SELECT "PracticeID" FROM "dbo"."Practice" WHERE "Abbreviation" = 'EXAMPLE'),
           (SELECT "ID" FROM "Ref"."Report" WHERE "ReportTitle" = 'Diabetes without HbA1c'),
           (SELECT "ID" FROM "Reports"."ReportFrequency" WHERE "Frequency" = 'Monthly')
    ON CONFLICT DO NOTHING;
SQL

dotnet build -nologo -v q -clp:ErrorsOnly
mono bin/Debug/net48/Example.exe
