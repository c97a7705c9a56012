namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// One row of a risk-grouping (ACG) patient results file, every column as text; members are
    /// named and ordered as the PS.udtACGPatientTempImportStructure columns.
    /// </summary>
    public class ACGPatientTempDataModel
    {
        public string   patient_id                                       { get; set; } // Patient ID
        public string   outpatient_visit_count                           { get; set; } // Total Clinic Encounters
        public string   sex                                              { get; set; } // Gender
        public string   age                                              { get; set; } // Age
        public string   line_of_business                                 { get; set; } // Lines of Business
        public string   pcp_id                                           { get; set; } // PCP ID
        public string   company                                          { get; set; } // COMPANY
        public string   product                                          { get; set; } // Product
        public string   employer_group_id                                { get; set; } // Group Identifier
        public string   employer_group_name                              { get; set; } // Group Name
        public string   benefit_plan                                     { get; set; } // Benefit Plan
        public string   health_system                                    { get; set; } // Health System
        public string   pcp_name                                         { get; set; } // PCP Name
        public string   pcp_group_id                                     { get; set; } // PCP Activities Group ID
        public string   pcp_group_name                                   { get; set; } // PCP Group Name
        public string   pregnant                                         { get; set; } // Pregnancy Flag
        public string   delivered                                        { get; set; } // Delivery Flag
        public string   low_birthweight                                  { get; set; } // Low Birth-Weight Flag
        public string   pharmacy_cost                                    { get; set; } // RX Costs
        public string   total_cost                                       { get; set; } // Total Medical and RX Costs
        public string   inpatient_hospitalization_count                  { get; set; } // Total Inpatient Admissions
        public string   inpatient_hospitalization_days                   { get; set; } // Inpatient Stay Days
        public string   emergency_visit_count                            { get; set; }
        public string   dialysis_service                                 { get; set; } // Dialysis Service
        public string   nursing_service                                  { get; set; } // Nursing Service
        public string   major_procedure                                  { get; set; } // Major Procedure
        public string   cancer_treatment                                 { get; set; } // Cancer Treatment Flag
        public string   care_management_program                          { get; set; } // Care Management Program
        public string   date_of_birth                                    { get; set; } // DATE OF BIRTH
        public string   psychotherapy_service                            { get; set; } // Psychotherapy Service - CPT
        public string   mechanical_ventilation                           { get; set; } // Mechanical Ventilation
        public string   cal_ssa                                          { get; set; } // CAL SSA
        public string   all_cause_inpatient_hospitalization_count        { get; set; } // All-Cause Inpatient Hospitalization Count
        public string   unplanned_inpatient_hospitalization_count        { get; set; } // Unplanned Inpatient Hospitalization Count
        public string   readmission_30_day_count                         { get; set; } // Readmission 30-Day Count
        public string   unplanned_readmission_30_day_count               { get; set; } // Unplanned Readmission 30-Day Count
        public string   observation_stay                                 { get; set; } // Observation Stay
        public string   observation_day_count                            { get; set; } // Observation Day Count
        public string   age_band                                         { get; set; } // Age Band
        public string   untruncated_total_cost                           { get; set; } // TOTAL COST
        public string   pharmacy_cost_band                               { get; set; } // PHARMACY COST BAND
        public string   total_cost_band                                  { get; set; } // TOTAL COST BAND
        public string   acg_code                                         { get; set; } // ACG (R7.3)
        public string   resource_utilization_band                        { get; set; } // Resource Utilization Band
        public string   unscaled_ACG_concurrent_risk                     { get; set; } // ACG CONCURRENT RISK UNSCALED
        public string   rescaled_ACG_concurrent_risk                     { get; set; } // ACG CONCURRENT RISK RESCALED
        public string   local_acg_concurrent_risk                        { get; set; } // LOCAL ACG CONCURRENT RISK
        public string   unscaled_concurrent_risk                         { get; set; } // CONCURRENT RISK UNSCALED
        public string   rescaled_concurrent_risk                         { get; set; } // CONCURRENT RISK RESCALED
        public string   local_age_gender_concurrent_risk                 { get; set; } // LOCAL AGE GENDER CONCURRENT RISK
        public string   unscaled_total_cost_predicted_risk               { get; set; } // TOTAL COST PREDICTED RISK UNSCALED
        public string   rescaled_total_cost_predicted_risk               { get; set; } // TOTAL COST PREDICTED RISK RESCALED
        public string   predicted_total_cost_range                       { get; set; } // PREDICTED TOTAL COST RANGE
        public string   rank_probability_high_total_cost                 { get; set; } // PROBABILITY HIGH TOTAL COST (RANK BASED)
        public string   reference_probability_high_total_cost            { get; set; } // PROBABILITY HIGH TOTAL COST (REF BASED)
        public string   unscaled_pharmacy_cost_predicted_risk            { get; set; } // PHARMACY COST PREDICTED RISK UNSCALED
        public string   rescaled_pharmacy_cost_predicted_risk            { get; set; } // PHARMACY COST PREDICTED RISK RESCALED
        public string   predicted_pharmacy_cost_range                    { get; set; } // PHARMACY COST PREDICTED RANGE
        public string   rank_probability_high_pharmacy_cost              { get; set; } // PROBABILITY HIGH PHARMACY COST (RANK BASED)
        public string   reference_probability_high_pharmacy_cost         { get; set; } // PROBABILITY HIGH PHARMACY COST (REF BASED)
        public string   high_risk_unexpected_pharmacy_cost               { get; set; } // High Risk Unexpected Pharmacy Cost
        public string   probability_unexpected_pharmacy_cost             { get; set; } // Probability of Unexpected Pharmacy Cost
        public string   probability_persistent_high_user                 { get; set; } // Probability of Persistent High User
        public string   major_adg_count                                  { get; set; } // Major ADG Count
        public string   hospital_dominant_morbidity_types                { get; set; } // Hospital-Dominant Morbidity Types
        public string   pregnancy_without_delivery                       { get; set; } // Pregnancy without Delivery
        public string   chronic_condition_count                          { get; set; } // CHRONIC CONDITION COUNT
        public string   diagnoses_used                                   { get; set; } // Diagnosis Count (ICD-10, Not in ED)
        public string   frailty_flag                                     { get; set; } // Frailty Flag
        public string   frailty_concepts                                 { get; set; } // Frailty Concepts
        public string   frailty_concept_count                            { get; set; } // Frailty Concept Count
        public string   concomitant_opioid_user                          { get; set; } // Concomitant Opioid User
        public string   chronic_opioid_user                              { get; set; } // Chronic Opioid User
        public string   opioid_dependent                                 { get; set; } // Opioid Dependent
        public string   adg_codes                                        { get; set; } // ADG
        public string   adg_vector                                       { get; set; } // ADG Codes
        public string   edc_codes                                        { get; set; } // EDC
        public string   medc_codes                                       { get; set; } // MEDC
        public string   rxmg_codes                                       { get; set; } // RXMG
        public string   medical_rxmg_codes                               { get; set; } // Medical RXMG
        public string   pharmacy_rxmg_codes                              { get; set; } // Pharmacy RXMG
        public string   major_rxmg_codes                                 { get; set; } // Major RXMG
        public string   lab_markers                                      { get; set; } // Lab Markers
        public string   active_ingredient_count                          { get; set; } // Active Ingredients (Active Rx)
        public string   probability_ip_hosp                              { get; set; } // PROBABILITY IP HOSP
        public string   probability_ip_hosp_6mos                         { get; set; } // Probability of Inpatient Hospitalization within 6-Months
        public string   probability_icu_hosp                             { get; set; } // Probability of Inpatient at Critical Access Hospital within 12-Months (ICU)
        public string   probability_injury_hosp                          { get; set; } // Probability of Being Treated in an Emergency Room for Injury
        public string   probability_extended_hosp                        { get; set; } // Probability of Extended Hospital Stay
        public string   probability_unplanned_30_day_readmission         { get; set; } // Probability of Unplanned 30-Day Readmission
        public string   age_rel_macular_degeneration_condition           { get; set; } // Age at First Event - Age Related Macular Degeneration Condition
        public string   bipolar_disorder_condition                       { get; set; } // Bipolar Disorder Indicator
        public string   bipolar_disorder_rx_gaps                         { get; set; } // Rx Adherence Gaps - Bipolar Disorder
        public string   bipolar_disorder_mpr                             { get; set; } // Rx Adherence (MPR) Bipolar Disorder Disorder
        public string   bipolar_disorder_csa                             { get; set; } // Rx Medication Selection (CSA) Bipolar Disorder
        public string   bipolar_disorder_untreated_rx                    { get; set; } // Untreated Condition Bipolar Disorder
        public string   congestive_heart_failure_condition               { get; set; } // Congestive Heart Failure Indicator
        public string   congestive_heart_failure_rx_gaps                 { get; set; } // Rx Adherence Gaps - Congestive Heart Failure
        public string   congestive_heart_failure_mpr                     { get; set; } // Rx Adherence (MPR) Congestive Heart Failure Disorder
        public string   congestive_heart_failure_csa                     { get; set; } // Rx Medication Selection (CSA) Congestive Heart Failure
        public string   congestive_heart_failure_untreated_rx            { get; set; } // Untreated Condition Congestive Heart Failure
        public string   depression_condition                             { get; set; } // Depression Indicator
        public string   depression_rx_gaps                               { get; set; } // Rx Adherence Gaps - Depression
        public string   depression_mpr                                   { get; set; } // Rx Adherence (MPR) Depression Disorder
        public string   depression_csa                                   { get; set; } // Rx Medication Selection (CSA) Depression
        public string   depression_untreated_rx                          { get; set; } // Untreated Condition Depression
        public string   diabetes_condition                               { get; set; } // Diabetes Indicator
        public string   diabetes_rx_gaps                                 { get; set; } // Rx Adherence Gaps - Diabetes
        public string   diabetes_mpr                                     { get; set; } // Rx Adherence (MPR) Diabetes Disorder
        public string   diabetes_csa                                     { get; set; } // Rx Medication Selection (CSA) Diabetes
        public string   diabetes_untreated_rx                            { get; set; } // Untreated Condition Diabetes
        public string   diabetes_lab                                     { get; set; } // Lab Values Diabetes
        public string   glaucoma_condition                               { get; set; } // Glaucoma Indicator
        public string   glaucoma_rx_gaps                                 { get; set; } // Rx Adherence Gaps - Glaucoma
        public string   glaucoma_mpr                                     { get; set; } // Rx Adherence (MPR) Glaucoma Disorder
        public string   glaucoma_csa                                     { get; set; } // Rx Medication Selection (CSA) Glaucoma
        public string   glaucoma_untreated_rx                            { get; set; } // Untreated Condition Glaucoma
        public string   human_immunodeficiency_virus_condition           { get; set; } // Human Immunodeficiency Virus Indicator
        public string   human_immunodeficiency_virus_rx_gaps             { get; set; } // Rx Adherence Gaps - Human Immunodeficiency Virus Disorder
        public string   human_immunodeficiency_virus_mpr                 { get; set; } // Rx Adherence (MPR) Human Immunodeficiency Virus Disorder
        public string   human_immunodeficiency_virus_csa                 { get; set; } // Rx Medication Selection (CSA)  Human Immunodeficiency Virus
        public string   human_immunodeficiency_virus_untreated_rx        { get; set; } // Untreated Condition Human Immunodeficiency Virus
        public string   disorders_of_lipid_metabolism_condition          { get; set; } // Hyperlipidemia Indicator
        public string   disorders_of_lipid_metabolism_rx_gaps            { get; set; } // Rx Adherence Gaps - Disorders of Lipid Metabolism
        public string   disorders_of_lipid_metabolism_mpr                { get; set; } // Rx Adherence (MPR) Disorders of Lipid Metabolism
        public string   disorders_of_lipid_metabolism_csa                { get; set; } // Rx Medication Selection (CSA) Disorders of Lipid Metabolism
        public string   disorders_of_lipid_metabolism_untreated_rx       { get; set; } // Untreated Condition Disorders of Lipid Metabolism
        public string   disorders_of_lipid_metabolism_lab                { get; set; } // Lab Values Disorders of Lipid Metabolism
        public string   hypertension_condition                           { get; set; } // Hypertension Indicator
        public string   hypertension_rx_gaps                             { get; set; } // Rx Adherence Gaps - Hypertension
        public string   hypertension_mpr                                 { get; set; } // Rx Adherence (MPR) Hypertension Disorder
        public string   hypertension_csa                                 { get; set; } // Rx Medication Selection (CSA) Hypertension
        public string   hypertension_untreated_rx                        { get; set; } // Untreated Condition Hypertension
        public string   hypothyroidism_condition                         { get; set; } // Hypothyroidism Indicator
        public string   hypothyroidism_rx_gaps                           { get; set; } // Rx Adherence Gaps - Hypothyroidism
        public string   hypothyroidism_mpr                               { get; set; } // Rx Adherence (MPR) Hypothyroidism Disorder
        public string   hypothyroidism_csa                               { get; set; } // Rx Medication Selection (CSA) Hypothyroidism
        public string   hypothyroidism_untreated_rx                      { get; set; } // Untreated Condition Hypothyroidism
        public string   immuno_suppression_transplant_condition          { get; set; } // Immunosuppression Indicator - Transplant
        public string   immuno_suppression_transplant_rx_gaps            { get; set; } // Rx Adherence Gaps - Immunosuppression Disorder - Transplant
        public string   immuno_suppression_transplant_mpr                { get; set; } // Rx Adherence (MPR) Immunosuppression Disorder Transplant
        public string   immuno_suppression_transplant_csa                { get; set; } // Rx Medication Selection (CSA) Immunosuppression Transplant
        public string   immuno_suppression_transplant_untreated_rx       { get; set; } // Untreated Condition Immunosuppression Transplant
        public string   ischemic_heart_disease_condition                 { get; set; } // Ischemic Heart Disease Indicator
        public string   ischemic_heart_disease_rx_gaps                   { get; set; } // Rx Adherence Gaps - Ischemic Heart Disease
        public string   ischemic_heart_disease_mpr                       { get; set; } // Rx Adherence (MPR) Ischemic Heart Disease Disorder
        public string   ischemic_heart_disease_csa                       { get; set; } // Rx Medication Selection (CSA) Ischemic Heart Disease
        public string   ischemic_heart_disease_untreated_rx              { get; set; } // Untreated Condition Ischemic Heart Disease
        public string   osteoporosis_condition                           { get; set; } // Osteoporosis Indicator
        public string   osteoporosis_rx_gaps                             { get; set; } // Rx Adherence Gaps - Osteoporosis Disorder
        public string   osteoporosis_mpr                                 { get; set; } // Rx Adherence (MPR) Osteoporosis Disorder
        public string   osteoporosis_csa                                 { get; set; } // Rx Medication Selection (CSA) Osteoporosis Disorder
        public string   osteoporosis_untreated_rx                        { get; set; } // Untreated Condition Osteoporosis
        public string   parkinsons_disease_condition                     { get; set; } // Parkinson's Disease Indicator
        public string   parkinsons_disease_rx_gaps                       { get; set; } // Rx Adherence Gaps - Parkinson's Disease
        public string   parkinsons_disease_mpr                           { get; set; } // Rx Adherence (MPR) Parkinson's Disease Disorder
        public string   parkinsons_disease_csa                           { get; set; } // Rx Medication Selection (CSA) Parkinson's Disease
        public string   parkinsons_disease_untreated_rx                  { get; set; } // Untreated Condition Parkinson's Disease
        public string   persistent_asthma_condition                      { get; set; } // Persistent Asthma Indicator
        public string   persistent_asthma_rx_gaps                        { get; set; } // Rx Adherence Gaps - Persistent Asthma Disorder
        public string   persistent_asthma_mpr                            { get; set; } // Rx Adherence (MPR) Persistent Asthma Disorder
        public string   persistent_asthma_csa                            { get; set; } // Rx Medication Selection (CSA) Persistent Asthma
        public string   persistent_asthma_untreated_rx                   { get; set; } // Untreated Condition Persistent Asthma
        public string   rheumatoid_arthritis_condition                   { get; set; } // Rheumatoid Arthritis Indicator
        public string   rheumatoid_arthritis_rx_gaps                     { get; set; } // Rx Adherence Gaps - Rheumatoid Arthritis
        public string   rheumatoid_arthritis_mpr                         { get; set; } // Rx Adherence (MPR) Rheumatoid Arthritis Disorder
        public string   rheumatoid_arthritis_csa                         { get; set; } // Rx Medication Selection (CSA) Rheumatoid Arthritis
        public string   rheumatoid_arthritis_untreated_rx                { get; set; } // Untreated Condition Rheumatoid Arthritis
        public string   schizophrenia_condition                          { get; set; } // Schizophrenia Indicator
        public string   schizophrenia_rx_gaps                            { get; set; } // Rx Adherence Gaps - Schizophrenia Disorder
        public string   schizophrenia_mpr                                { get; set; } // Rx Adherence (MPR) Schizophrenia Disorder
        public string   schizophrenia_csa                                { get; set; } // Rx Medication Selection (CSA) Schizophrenia
        public string   schizophrenia_untreated_rx                       { get; set; } // Untreated Condition Schizophrenia
        public string   seizure_disorders_condition                      { get; set; } // Seizure Disorders Indicator
        public string   seizure_disorders_rx_gaps                        { get; set; } // Rx Adherence Gaps - Seizure Disorders
        public string   seizure_disorders_mpr                            { get; set; } // Rx Adherence (MPR) Seizure Disorders Disorder
        public string   seizure_disorders_csa                            { get; set; } // Rx Medication Selection (CSA) Seizure Disorders
        public string   seizure_disorders_untreated_rx                   { get; set; } // Untreated Condition Seizure Disorders
        public string   chronic_obstructive_pulmonary_disease_condition  { get; set; } // CHRONIC OBSTRUCTIVE PULMONARY DISEASE
        public string   chronic_renal_failure_condition                  { get; set; } // CHRONIC RENAL FAILURE
        public string   chronic_renal_failure_lab                        { get; set; } // Lab Values Chronic Renal Failure
        public string   low_back_pain_condition                          { get; set; } // LOW BACK PAIN
        public string   deficiency_anemia_condition                      { get; set; } // Deficiency Anemia Indicator
        public string   deficiency_anemia_lab                            { get; set; } // Lab Values Deficiency Anemia
        public string   total_rx_gaps                                    { get; set; } // Measured Conditions Not Compliant
        public string   majority_source_of_care_percent                  { get; set; } // Percent Utilization by Max Provider
        public string   majority_source_of_care_providers                { get; set; } // Unique Provider with at least 70% Utilization
        public string   unique_provider_count                            { get; set; } // Unique Providers
        public string   specialty_count                                  { get; set; } // Specialty Types
        public string   generalist_seen                                  { get; set; } // Non-Chronic Condition Specialist Seen
        public string   generalist_visit_count                           { get; set; } // Non-Chronic Condition Specialist Visits
        public string   management_visit_count                           { get; set; } // Follow Up Visits
        public string   coordination_risk                                { get; set; } // Coordination Risk
        public string   care_density_ratio                               { get; set; } // Care Density Ratio
        public string   care_density_quantile                            { get; set; } // Care Density Quantile
        public string   care_density_bottom_quartile_cutoff              { get; set; } // Care Density Bottom Quartile Cutoff
        public string   care_density_top_quartile_cutoff                 { get; set; } // Care Density Top Quartile Cutoff
        public string   care_density_cost_saving_ratio                   { get; set; } // Care Density Cost Saving Ratio
        public string   care_density_cost_saving_range                   { get; set; } // Care Density Cost Saving Range
        public string   hhs_market                                       { get; set; } // HHS HIOS Market
        public string   hhs_rating_area                                  { get; set; } // HHS HIOS Rating Area
        public string   hhs_risk_pool                                    { get; set; } // HHS HIOS Risk Pool
        public string   hhs_metal_level                                  { get; set; } // HHS HIOS Metal Level
        public string   hhs_csr_indicator                                { get; set; } // HHS HIOS CSR Indicator
        public string   hhs_model                                        { get; set; } // HHS Model
        public string   hhs_exclude_from_risk_adjustment                 { get; set; } // HHS Exclude from Risk Adjustment
        public string   hhs_cc_codes                                     { get; set; } // HHS CC Codes
        public string   hhs_hcc_codes                                    { get; set; } // HHS HCC Codes
        public string   hhs_risk_score                                   { get; set; } // HHS Risk Score
        public string   hhs_csr_adjusted_risk_score                      { get; set; } // HHS CSR Adjusted Risk Score
        public string   hhs_member_months                                { get; set; } // HHS Member Months
        public string   hhs_billable_member_months                       { get; set; } // HHS Billable Member Months
        public string   hhs_total_member_months                          { get; set; } // HHS Total Member Months
        public string   hhs_total_billable_member_months                 { get; set; } // HHS Total Billable Member Months
        public string   cms_factor_type                                  { get; set; } // CMS Factor Type
        public string   cms_medicaid_eligible                            { get; set; } // CMS Medicaid Eligible
        public string   cms_orig_rsn_for_entitlement                     { get; set; } // CMS Orig. Reason for Entitlement
        public string   cms_lti_status                                   { get; set; } // CMS LTI Status
        public string   cms_pace_status                                  { get; set; } // CMS PACE Status
        public string   cms_model                                        { get; set; } // CMS Model
        public string   cms_sub_model                                    { get; set; } // CMS Sub Model
        public string   cms_exclude_from_risk_adjustment                 { get; set; } // CMS Exclude from Risk Adj.
        public string   cms_cc_codes                                     { get; set; } // CMS CC Codes
        public string   cms_hcc_codes                                    { get; set; } // CMS HCC Codes
        public string   cms_risk_score                                   { get; set; } // CMS Risk Score
        public string   cms_member_months                                { get; set; } // CMS Member Months
        public string   cms_total_member_months                          { get; set; } // CMS Total Member Months
        public string   warning_codes                                    { get; set; } // Warning Codes
    }
}
