-- Risk grouping (ACG), job 19: the trigger that ingestion sets, the four input files of the
-- risk-grouping system built from the extracted practice data, and the import of its results.
-- Calls (src/Api/ApiContext.cs): [API].[GetACGTrigger], [API].[GetACGTriggerDetail],
-- API.CreateACGFileCombined (GetACGLatestFileData), API.ACGImportPatientTempData
-- (InsertACGPatientTempData). The trigger rows are "API"."ACGTriggerDetail", written by
-- API.CreateACGTriggerPatientRecords (db/100_ingestion.sql).
-- Reads "PS"."Patient" (000), "PS"."PatientVisit", "VisitReason", "ClinicalHistory", "Medication",
-- "PathologyRequest", "PathologyResult" (100) and "dbo"."Practice" (000).
-- Not created: [API].[GetACGPatientTempRecords] and [API].[CreateACGPatient] (called only from
-- private methods nothing calls).
SET check_function_bodies = off;
SET client_min_messages = warning;

CREATE SCHEMA IF NOT EXISTS "API";
CREATE SCHEMA IF NOT EXISTS "PS";

-- Re-runnable: this file's functions and types are dropped first; the results table is kept.
DROP FUNCTION IF EXISTS "API"."GetACGTrigger";
DROP FUNCTION IF EXISTS "API"."GetACGTriggerDetail";
DROP FUNCTION IF EXISTS "API"."CreateACGFileCombined";
DROP FUNCTION IF EXISTS "API"."ACGImportPatientTempData";
DROP TYPE IF EXISTS "PS"."udtACGTriggerDetail";
DROP TYPE IF EXISTS "PS"."udtACGPatientTempImportStructure";

-- ---------------------------------------------------------------------------------------------
-- Trigger
-- ---------------------------------------------------------------------------------------------

-- EXEC [API].[GetACGTrigger] -> ACGTrigger {UpdateRequired}: one row, true while any patient waits.
CREATE FUNCTION "API"."GetACGTrigger"()
RETURNS TABLE("UpdateRequired" boolean)
LANGUAGE sql AS $$
SELECT EXISTS (SELECT 1 FROM "API"."ACGTriggerDetail");
$$;

-- EXEC [API].[GetACGTriggerDetail] -> List<ACGTriggerDetail> {ID, PracticeID, PatientID}: the
-- waiting patients, oldest first. PatientID is the platform "ID" of "PS"."Patient" as ingestion
-- sent it.
CREATE FUNCTION "API"."GetACGTriggerDetail"()
RETURNS TABLE("ID" integer, "PracticeID" integer, "PatientID" integer)
LANGUAGE sql AS $$
SELECT d."ID", d."PracticeID", d."PatientID"
FROM "API"."ACGTriggerDetail" AS d
ORDER BY d."ID";
$$;

-- ---------------------------------------------------------------------------------------------
-- Input files
-- ---------------------------------------------------------------------------------------------

-- PS.udtACGTriggerDetail (FullStreamingACGTriggerRecord.cs)
CREATE TYPE "PS"."udtACGTriggerDetail" AS (
    "ID"         integer,
    "PracticeID" integer,
    "PatientID"  integer
);

-- API.CreateACGFileCombined (CommandType.StoredProcedure): @ACGTrigger PS.udtACGTriggerDetail.
-- Four result sets, read by position (GetACGLatestFileData), for the patients of the list:
--   1 patients:     patient_id, outpatient_visit_count, sex, age, pharmacy_cost, total_cost,
--                   line_of_business, pcp_id
--   2 diagnoses:    patient_id, dx_version_1, dx_cd_1, cost, service_place, service_begin_date,
--                   service_end_date, revenue_code, provider_id
--   3 medications:  patient_id, rx_fill_date, rx_cd, rx_code_type, rx_cost, rx_days_supply,
--                   provider_id
--   4 lab results:  patient_id, lab_date, lab_code, lab_code_type, lab_result_value, provider_id
-- The client parses every int/decimal column from its text, so none of them is ever NULL here
-- (a missing staff member is provider 0). patient_id is the patient's UID, line_of_business the
-- practice: the pair names the patient in the results (API.ACGImportPatientTempData). The
-- platform holds no costs, days of supply or dates of birth: they are 0. Codes are the practice
-- software's: 'MD' (Docle, Medical Director drug number) or 'BP' (Best Practice term, product
-- ID); diagnoses without a code and results that are not a plain number are left out. Dates are
-- 'YYYY-MM-DD'. The trigger rows of the list are consumed (deleted by ID): the files now cover them.
-- An empty list arrives as not supplied (NULL) and gives four empty sets.
CREATE FUNCTION "API"."CreateACGFileCombined"("ACGTrigger" jsonb DEFAULT NULL)
RETURNS SETOF refcursor
LANGUAGE plpgsql AS $$
DECLARE
    list      jsonb := COALESCE("CreateACGFileCombined"."ACGTrigger", '[]'::jsonb);
    patients  refcursor;
    diagnoses refcursor;
    drugs     refcursor;
    labs      refcursor;
BEGIN
    OPEN patients FOR
    WITH t AS (SELECT DISTINCT d."PracticeID", d."PatientID"
               FROM jsonb_populate_recordset(NULL::"PS"."udtACGTriggerDetail", list) AS d)
    SELECT p."UID"::text AS "patient_id",
           (SELECT count(*) FROM "PS"."PatientVisit" AS v
            WHERE v."PracticeID" = p."PracticeID" AND v."PatientID" = p."ID"
              AND v."Cancelled" IS NOT TRUE)::integer AS "outpatient_visit_count",
           CASE WHEN upper(p."GenderCode") IN ('M', 'F') THEN upper(p."GenderCode")
                WHEN p."SexCode" = 1 THEN 'M'
                WHEN p."SexCode" = 2 THEN 'F'
                ELSE 'U' END AS "sex",
           0 AS "age",
           0::numeric AS "pharmacy_cost",
           0::numeric AS "total_cost",
           p."PracticeID" AS "line_of_business",
           (SELECT v."StaffID"::text FROM "PS"."PatientVisit" AS v
            WHERE v."PracticeID" = p."PracticeID" AND v."PatientID" = p."ID"
              AND v."Cancelled" IS NOT TRUE
            ORDER BY v."VisitDate" DESC NULLS LAST, v."ID" DESC LIMIT 1) AS "pcp_id"
    FROM t
    JOIN "PS"."Patient" AS p ON p."PracticeID" = t."PracticeID" AND p."ID" = t."PatientID"
    ORDER BY p."PracticeID", p."ID";
    RETURN NEXT patients;

    OPEN diagnoses FOR
    WITH t AS (SELECT DISTINCT d."PracticeID", d."PatientID"
               FROM jsonb_populate_recordset(NULL::"PS"."udtACGTriggerDetail", list) AS d),
    dx AS (
        SELECT r."PracticeID", r."PatientID", r."StaffID", r."MDDocle", trim(r."BPTermID") AS "BPTermID",
               COALESCE(r."VisitDate", r."Created") AS "Date", 1 AS "Kind", r."ID"
        FROM t JOIN "PS"."VisitReason" AS r ON r."PracticeID" = t."PracticeID" AND r."PatientID" = t."PatientID"
        UNION ALL
        SELECT h."PracticeID", h."PatientID", h."StaffID", h."MDDocle", h."BPTermID"::text,
               h."Created", 2, h."ID"
        FROM t JOIN "PS"."ClinicalHistory" AS h ON h."PracticeID" = t."PracticeID" AND h."PatientID" = t."PatientID"
    ),
    coded AS (
        SELECT dx.*, p."UID", pr."PracticeSoftwareID",
               CASE WHEN pr."PracticeSoftwareID" = 2 THEN NULLIF(trim(dx."MDDocle"), '')
                    ELSE NULLIF(NULLIF(dx."BPTermID", ''), '0') END AS "Code"
        FROM dx
        JOIN "PS"."Patient" AS p ON p."PracticeID" = dx."PracticeID" AND p."ID" = dx."PatientID"
        JOIN "dbo"."Practice" AS pr ON pr."PracticeID" = dx."PracticeID"
    )
    SELECT c."UID"::text AS "patient_id",
           CASE WHEN c."PracticeSoftwareID" = 2 THEN 'MD' ELSE 'BP' END AS "dx_version_1",
           c."Code" AS "dx_cd_1",
           0::numeric AS "cost",
           NULL::text AS "service_place",
           to_char(c."Date", 'YYYY-MM-DD') AS "service_begin_date",
           to_char(c."Date", 'YYYY-MM-DD') AS "service_end_date",
           0 AS "revenue_code",
           COALESCE(c."StaffID", 0) AS "provider_id"
    FROM coded AS c
    WHERE c."Code" IS NOT NULL
    ORDER BY c."PracticeID", c."PatientID", c."Date", c."Kind", c."ID";
    RETURN NEXT diagnoses;

    OPEN drugs FOR
    WITH t AS (SELECT DISTINCT d."PracticeID", d."PatientID"
               FROM jsonb_populate_recordset(NULL::"PS"."udtACGTriggerDetail", list) AS d)
    SELECT p."UID"::text AS "patient_id",
           to_char(COALESCE(m."LastDate", m."FirstDate", m."Created"), 'YYYY-MM-DD') AS "rx_fill_date",
           m."DrugNumber"::text AS "rx_cd",
           CASE WHEN pr."PracticeSoftwareID" = 2 THEN 'MD' ELSE 'BP' END AS "rx_code_type",
           0::numeric AS "rx_cost",
           0 AS "rx_days_supply",
           COALESCE(m."StaffID", 0) AS "provider_id"
    FROM t
    JOIN "PS"."Medication" AS m ON m."PracticeID" = t."PracticeID" AND m."PatientID" = t."PatientID"
    JOIN "PS"."Patient" AS p ON p."PracticeID" = m."PracticeID" AND p."ID" = m."PatientID"
    JOIN "dbo"."Practice" AS pr ON pr."PracticeID" = m."PracticeID"
    ORDER BY m."PracticeID", m."PatientID", 2, m."ID";
    RETURN NEXT drugs;

    OPEN labs FOR
    WITH t AS (SELECT DISTINCT d."PracticeID", d."PatientID"
               FROM jsonb_populate_recordset(NULL::"PS"."udtACGTriggerDetail", list) AS d)
    SELECT p."UID"::text AS "patient_id",
           to_char(COALESCE(r."Date", q."ReportDate", q."RequestDate", r."Created"), 'YYYY-MM-DD') AS "lab_date",
           trim(r."LOINC")::text AS "lab_code",
           'LOINC'::text AS "lab_code_type",
           trim(r."Result")::numeric AS "lab_result_value",
           COALESCE(q."StaffID", 0) AS "provider_id"
    FROM t
    JOIN "PS"."PathologyRequest" AS q ON q."PracticeID" = t."PracticeID" AND q."PatientID" = t."PatientID"
    JOIN "PS"."PathologyResult" AS r ON r."PracticeID" = q."PracticeID" AND r."PathologyRequestID" = q."ID"
    JOIN "PS"."Patient" AS p ON p."PracticeID" = q."PracticeID" AND p."ID" = q."PatientID"
    WHERE NULLIF(trim(r."LOINC"), '') IS NOT NULL
      AND r."Result" ~ '^\s*[-+]?([0-9]+\.?[0-9]*|\.[0-9]+)\s*$'
    ORDER BY q."PracticeID", q."PatientID", 2, r."ID";
    RETURN NEXT labs;

    DELETE FROM "API"."ACGTriggerDetail" AS a
    USING jsonb_populate_recordset(NULL::"PS"."udtACGTriggerDetail", list) AS d
    WHERE a."ID" = d."ID";
END;
$$;

-- ---------------------------------------------------------------------------------------------
-- Results
-- ---------------------------------------------------------------------------------------------

-- PS.udtACGPatientTempImportStructure (FullStreamingACGPatientTempDataRecord.cs): 228 text
-- columns, named and ordered as the SqlMetaData.
CREATE TYPE "PS"."udtACGPatientTempImportStructure" AS (
    "patient_id"                                       varchar(50),
    "outpatient_visit_count"                           varchar(255),
    "sex"                                              varchar(255),
    "age"                                              varchar(255),
    "line_of_business"                                 varchar(255),
    "pcp_id"                                           varchar(255),
    "company"                                          varchar(255),
    "product"                                          varchar(255),
    "employer_group_id"                                varchar(255),
    "employer_group_name"                              varchar(255),
    "benefit_plan"                                     varchar(255),
    "health_system"                                    varchar(255),
    "pcp_name"                                         varchar(255),
    "pcp_group_id"                                     varchar(255),
    "pcp_group_name"                                   varchar(255),
    "pregnant"                                         varchar(255),
    "delivered"                                        varchar(255),
    "low_birthweight"                                  varchar(255),
    "pharmacy_cost"                                    varchar(255),
    "total_cost"                                       varchar(255),
    "inpatient_hospitalization_count"                  varchar(255),
    "inpatient_hospitalization_days"                   varchar(255),
    "emergency_visit_count"                            varchar(255),
    "dialysis_service"                                 varchar(255),
    "nursing_service"                                  varchar(255),
    "major_procedure"                                  varchar(255),
    "cancer_treatment"                                 varchar(255),
    "care_management_program"                          varchar(255),
    "date_of_birth"                                    varchar(255),
    "psychotherapy_service"                            varchar(255),
    "mechanical_ventilation"                           varchar(255),
    "cal_ssa"                                          varchar(255),
    "all_cause_inpatient_hospitalization_count"        varchar(255),
    "unplanned_inpatient_hospitalization_count"        varchar(255),
    "readmission_30_day_count"                         varchar(255),
    "unplanned_readmission_30_day_count"               varchar(255),
    "observation_stay"                                 varchar(255),
    "observation_day_count"                            varchar(255),
    "age_band"                                         varchar(255),
    "untruncated_total_cost"                           varchar(255),
    "pharmacy_cost_band"                               varchar(255),
    "total_cost_band"                                  varchar(255),
    "acg_code"                                         varchar(255),
    "resource_utilization_band"                        varchar(255),
    "unscaled_ACG_concurrent_risk"                     varchar(255),
    "rescaled_ACG_concurrent_risk"                     varchar(255),
    "local_acg_concurrent_risk"                        varchar(255),
    "unscaled_concurrent_risk"                         varchar(255),
    "rescaled_concurrent_risk"                         varchar(255),
    "local_age_gender_concurrent_risk"                 varchar(255),
    "unscaled_total_cost_predicted_risk"               varchar(255),
    "rescaled_total_cost_predicted_risk"               varchar(255),
    "predicted_total_cost_range"                       varchar(255),
    "rank_probability_high_total_cost"                 varchar(255),
    "reference_probability_high_total_cost"            varchar(255),
    "unscaled_pharmacy_cost_predicted_risk"            varchar(255),
    "rescaled_pharmacy_cost_predicted_risk"            varchar(255),
    "predicted_pharmacy_cost_range"                    varchar(255),
    "rank_probability_high_pharmacy_cost"              varchar(255),
    "reference_probability_high_pharmacy_cost"         varchar(255),
    "high_risk_unexpected_pharmacy_cost"               varchar(255),
    "probability_unexpected_pharmacy_cost"             varchar(255),
    "probability_persistent_high_user"                 varchar(255),
    "major_adg_count"                                  varchar(255),
    "hospital_dominant_morbidity_types"                varchar(255),
    "pregnancy_without_delivery"                       varchar(255),
    "chronic_condition_count"                          varchar(255),
    "diagnoses_used"                                   varchar(255),
    "frailty_flag"                                     varchar(255),
    "frailty_concepts"                                 varchar(255),
    "frailty_concept_count"                            varchar(255),
    "concomitant_opioid_user"                          varchar(255),
    "chronic_opioid_user"                              varchar(255),
    "opioid_dependent"                                 varchar(255),
    "adg_codes"                                        varchar(255),
    "adg_vector"                                       varchar(255),
    "edc_codes"                                        varchar(255),
    "medc_codes"                                       varchar(255),
    "rxmg_codes"                                       varchar(255),
    "medical_rxmg_codes"                               varchar(255),
    "pharmacy_rxmg_codes"                              varchar(255),
    "major_rxmg_codes"                                 varchar(255),
    "lab_markers"                                      varchar(255),
    "active_ingredient_count"                          varchar(255),
    "probability_ip_hosp"                              varchar(255),
    "probability_ip_hosp_6mos"                         varchar(255),
    "probability_icu_hosp"                             varchar(255),
    "probability_injury_hosp"                          varchar(255),
    "probability_extended_hosp"                        varchar(255),
    "probability_unplanned_30_day_readmission"         varchar(255),
    "age_rel_macular_degeneration_condition"           varchar(255),
    "bipolar_disorder_condition"                       varchar(255),
    "bipolar_disorder_rx_gaps"                         varchar(255),
    "bipolar_disorder_mpr"                             varchar(255),
    "bipolar_disorder_csa"                             varchar(255),
    "bipolar_disorder_untreated_rx"                    varchar(255),
    "congestive_heart_failure_condition"               varchar(255),
    "congestive_heart_failure_rx_gaps"                 varchar(255),
    "congestive_heart_failure_mpr"                     varchar(255),
    "congestive_heart_failure_csa"                     varchar(255),
    "congestive_heart_failure_untreated_rx"            varchar(255),
    "depression_condition"                             varchar(255),
    "depression_rx_gaps"                               varchar(255),
    "depression_mpr"                                   varchar(255),
    "depression_csa"                                   varchar(255),
    "depression_untreated_rx"                          varchar(255),
    "diabetes_condition"                               varchar(255),
    "diabetes_rx_gaps"                                 varchar(255),
    "diabetes_mpr"                                     varchar(255),
    "diabetes_csa"                                     varchar(255),
    "diabetes_untreated_rx"                            varchar(255),
    "diabetes_lab"                                     varchar(255),
    "glaucoma_condition"                               varchar(255),
    "glaucoma_rx_gaps"                                 varchar(255),
    "glaucoma_mpr"                                     varchar(255),
    "glaucoma_csa"                                     varchar(255),
    "glaucoma_untreated_rx"                            varchar(255),
    "human_immunodeficiency_virus_condition"           varchar(255),
    "human_immunodeficiency_virus_rx_gaps"             varchar(255),
    "human_immunodeficiency_virus_mpr"                 varchar(255),
    "human_immunodeficiency_virus_csa"                 varchar(255),
    "human_immunodeficiency_virus_untreated_rx"        varchar(255),
    "disorders_of_lipid_metabolism_condition"          varchar(255),
    "disorders_of_lipid_metabolism_rx_gaps"            varchar(255),
    "disorders_of_lipid_metabolism_mpr"                varchar(255),
    "disorders_of_lipid_metabolism_csa"                varchar(255),
    "disorders_of_lipid_metabolism_untreated_rx"       varchar(255),
    "disorders_of_lipid_metabolism_lab"                varchar(255),
    "hypertension_condition"                           varchar(255),
    "hypertension_rx_gaps"                             varchar(255),
    "hypertension_mpr"                                 varchar(255),
    "hypertension_csa"                                 varchar(255),
    "hypertension_untreated_rx"                        varchar(255),
    "hypothyroidism_condition"                         varchar(255),
    "hypothyroidism_rx_gaps"                           varchar(255),
    "hypothyroidism_mpr"                               varchar(255),
    "hypothyroidism_csa"                               varchar(255),
    "hypothyroidism_untreated_rx"                      varchar(255),
    "immuno_suppression_transplant_condition"          varchar(255),
    "immuno_suppression_transplant_rx_gaps"            varchar(255),
    "immuno_suppression_transplant_mpr"                varchar(255),
    "immuno_suppression_transplant_csa"                varchar(255),
    "immuno_suppression_transplant_untreated_rx"       varchar(255),
    "ischemic_heart_disease_condition"                 varchar(255),
    "ischemic_heart_disease_rx_gaps"                   varchar(255),
    "ischemic_heart_disease_mpr"                       varchar(255),
    "ischemic_heart_disease_csa"                       varchar(255),
    "ischemic_heart_disease_untreated_rx"              varchar(255),
    "osteoporosis_condition"                           varchar(255),
    "osteoporosis_rx_gaps"                             varchar(255),
    "osteoporosis_mpr"                                 varchar(255),
    "osteoporosis_csa"                                 varchar(255),
    "osteoporosis_untreated_rx"                        varchar(255),
    "parkinsons_disease_condition"                     varchar(255),
    "parkinsons_disease_rx_gaps"                       varchar(255),
    "parkinsons_disease_mpr"                           varchar(255),
    "parkinsons_disease_csa"                           varchar(255),
    "parkinsons_disease_untreated_rx"                  varchar(255),
    "persistent_asthma_condition"                      varchar(255),
    "persistent_asthma_rx_gaps"                        varchar(255),
    "persistent_asthma_mpr"                            varchar(255),
    "persistent_asthma_csa"                            varchar(255),
    "persistent_asthma_untreated_rx"                   varchar(255),
    "rheumatoid_arthritis_condition"                   varchar(255),
    "rheumatoid_arthritis_rx_gaps"                     varchar(255),
    "rheumatoid_arthritis_mpr"                         varchar(255),
    "rheumatoid_arthritis_csa"                         varchar(255),
    "rheumatoid_arthritis_untreated_rx"                varchar(255),
    "schizophrenia_condition"                          varchar(255),
    "schizophrenia_rx_gaps"                            varchar(255),
    "schizophrenia_mpr"                                varchar(255),
    "schizophrenia_csa"                                varchar(255),
    "schizophrenia_untreated_rx"                       varchar(255),
    "seizure_disorders_condition"                      varchar(255),
    "seizure_disorders_rx_gaps"                        varchar(255),
    "seizure_disorders_mpr"                            varchar(255),
    "seizure_disorders_csa"                            varchar(255),
    "seizure_disorders_untreated_rx"                   varchar(255),
    "chronic_obstructive_pulmonary_disease_condition"  varchar(255),
    "chronic_renal_failure_condition"                  varchar(255),
    "chronic_renal_failure_lab"                        varchar(255),
    "low_back_pain_condition"                          varchar(255),
    "deficiency_anemia_condition"                      varchar(255),
    "deficiency_anemia_lab"                            varchar(255),
    "total_rx_gaps"                                    varchar(255),
    "majority_source_of_care_percent"                  varchar(255),
    "majority_source_of_care_providers"                varchar(255),
    "unique_provider_count"                            varchar(255),
    "specialty_count"                                  varchar(255),
    "generalist_seen"                                  varchar(255),
    "generalist_visit_count"                           varchar(255),
    "management_visit_count"                           varchar(255),
    "coordination_risk"                                varchar(255),
    "care_density_ratio"                               varchar(255),
    "care_density_quantile"                            varchar(255),
    "care_density_bottom_quartile_cutoff"              varchar(255),
    "care_density_top_quartile_cutoff"                 varchar(255),
    "care_density_cost_saving_ratio"                   varchar(255),
    "care_density_cost_saving_range"                   varchar(255),
    "hhs_market"                                       varchar(255),
    "hhs_rating_area"                                  varchar(255),
    "hhs_risk_pool"                                    varchar(255),
    "hhs_metal_level"                                  varchar(255),
    "hhs_csr_indicator"                                varchar(255),
    "hhs_model"                                        varchar(255),
    "hhs_exclude_from_risk_adjustment"                 varchar(255),
    "hhs_cc_codes"                                     varchar(255),
    "hhs_hcc_codes"                                    varchar(255),
    "hhs_risk_score"                                   varchar(255),
    "hhs_csr_adjusted_risk_score"                      varchar(255),
    "hhs_member_months"                                varchar(255),
    "hhs_billable_member_months"                       varchar(255),
    "hhs_total_member_months"                          varchar(255),
    "hhs_total_billable_member_months"                 varchar(255),
    "cms_factor_type"                                  varchar(255),
    "cms_medicaid_eligible"                            varchar(255),
    "cms_orig_rsn_for_entitlement"                     varchar(255),
    "cms_lti_status"                                   varchar(255),
    "cms_pace_status"                                  varchar(255),
    "cms_model"                                        varchar(255),
    "cms_sub_model"                                    varchar(255),
    "cms_exclude_from_risk_adjustment"                 varchar(255),
    "cms_cc_codes"                                     varchar(255),
    "cms_hcc_codes"                                    varchar(255),
    "cms_risk_score"                                   varchar(255),
    "cms_member_months"                                varchar(255),
    "cms_total_member_months"                          varchar(255),
    "warning_codes"                                    varchar(255)
);

-- The imported results, one row per patient of a practice (patient_id = the patient's UID,
-- line_of_business = the practice, as the input files gave them), every column as the file gave
-- it (class ACGPatientTempData). The type's columns come first and in its order, so the import
-- inserts the TVP's rows as they are.
CREATE TABLE IF NOT EXISTS "PS"."ACGPatientTempData" (
    LIKE "PS"."udtACGPatientTempImportStructure",
    "ID"                                               serial PRIMARY KEY,
    "ImportedDate"                                     timestamp NOT NULL DEFAULT now(),
    CHECK ("patient_id" IS NOT NULL)
);

-- API.ACGImportPatientTempData (CommandType.StoredProcedure): @ImportTable
-- PS.udtACGPatientTempImportStructure. A patient's new row replaces the one of an earlier import.
-- A row without patient_id is refused, and with it the whole import.
CREATE FUNCTION "API"."ACGImportPatientTempData"("ImportTable" jsonb)
RETURNS void
LANGUAGE sql AS $$
DELETE FROM "PS"."ACGPatientTempData" AS a
USING jsonb_populate_recordset(NULL::"PS"."udtACGPatientTempImportStructure", "ACGImportPatientTempData"."ImportTable") AS s
WHERE a."patient_id" = s."patient_id" AND a."line_of_business" IS NOT DISTINCT FROM s."line_of_business";

INSERT INTO "PS"."ACGPatientTempData"
SELECT s.*
FROM jsonb_populate_recordset(NULL::"PS"."udtACGPatientTempImportStructure", "ACGImportPatientTempData"."ImportTable") AS s;
$$;
