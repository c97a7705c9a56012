/*
 * Turns a list of patient model objects into a stream of SqlDataRecord rows, so the whole list can
 * be sent to SQL Server as one table-valued parameter. The constructor only stores the list. The
 * rows are produced lazily by the iterator, which first builds a 228-column schema and then yields
 * one record per list element, copying each model property into the column at the matching
 * ordinal. GetSQLParameter wraps the instance itself as the parameter value, so no row is built
 * until the command that owns the parameter runs and reads the enumeration. The schema order here,
 * the SetValue ordinals and the column order of the server-side table type have to stay in step,
 * because table-valued parameter columns are matched by position.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Microsoft.SqlServer.Server;
using LanraTec.Models.Api;

namespace LanraTec.Data.Api
{
    /// <summary>
    /// Implements only IEnumerable&lt;SqlDataRecord&gt;, which is the shape SqlClient accepts as
    /// the value of a Structured parameter. The class holds no connection and sends nothing itself;
    /// it is only read by whoever runs the command. Every enumeration walks the stored list from
    /// the start, so the same instance can back a parameter that runs more than once and produce
    /// the rows afresh each time.
    /// </summary>
    public class FullStreamingACGPatientTempDataRecord : IEnumerable<SqlDataRecord>
    {
        /// <summary>
        /// Source rows, held by reference, so anything added to or removed from the list after
        /// construction but before enumeration shows up in the records sent. If the list changes
        /// while a command is reading the records, the List&lt;T&gt; enumerator used in
        /// GetEnumerator throws InvalidOperationException on its next step.
        /// </summary>
        private readonly List<ACGPatientTempDataModel> _inputData;

        /// <summary>
        /// Accepts the list without any check. A null list is not caught here; it only fails, with
        /// a NullReferenceException from the foreach, once something starts enumerating, which for
        /// GetSQLParameter means when the command runs. An empty list is accepted and yields no
        /// records.
        /// </summary>
        public FullStreamingACGPatientTempDataRecord(List<ACGPatientTempDataModel> inputData)
        {
            // Only an assignment: the list stays with the caller, and this class never adds to,
            // removes from or sorts it.
            _inputData = inputData;
        }

        /// <summary>
        /// Iterator method. Because of yield return, none of this body runs when GetEnumerator is
        /// called. It runs only on the first MoveNext, and then pauses after each record until the
        /// caller asks for the next one. The schema is therefore rebuilt on every enumeration, and
        /// each call returns an independent enumerator positioned before the first row.
        /// </summary>
        public IEnumerator<SqlDataRecord> GetEnumerator()
        {
            // Column schema for every record, sized to exactly 228, so indices run 0 through 227.
            // The array length, the highest index assigned below and the highest ordinal passed to
            // SetValue must all agree. Adding a column means growing this size by one, adding its
            // metadata at the new last index, adding the matching SetValue, and adding the column
            // at the same position in the server table type.
            SqlMetaData[] columnStructure = new SqlMetaData[228];
            // patient_id is the only column declared with a maximum length of 50; every other
            // column below uses 255. Changing either length changes the metadata sent with every
            // row.
            columnStructure[0] = new SqlMetaData("patient_id", SqlDbType.VarChar, 50);
            // Every column is declared as VarChar, including those whose names suggest counts,
            // costs, ages, dates and probabilities. The server therefore receives every value
            // under the VarChar type declared here, whatever its name suggests.
            columnStructure[1] = new SqlMetaData("outpatient_visit_count", SqlDbType.VarChar, 255);
            columnStructure[2] = new SqlMetaData("sex", SqlDbType.VarChar, 255);
            columnStructure[3] = new SqlMetaData("age", SqlDbType.VarChar, 255);
            columnStructure[4] = new SqlMetaData("line_of_business", SqlDbType.VarChar, 255);
            columnStructure[5] = new SqlMetaData("pcp_id", SqlDbType.VarChar, 255);
            // date_of_birth is VarChar like the rest. This class applies no date formatting; the
            // value passed at ordinal 28 is whatever the model property holds.
            columnStructure[6] = new SqlMetaData("company", SqlDbType.VarChar, 255);
            columnStructure[7] = new SqlMetaData("product", SqlDbType.VarChar, 255);
            columnStructure[8] = new SqlMetaData("employer_group_id", SqlDbType.VarChar, 255);
            columnStructure[9] = new SqlMetaData("employer_group_name", SqlDbType.VarChar, 255);
            columnStructure[10] = new SqlMetaData("benefit_plan", SqlDbType.VarChar, 255);
            columnStructure[11] = new SqlMetaData("health_system", SqlDbType.VarChar, 255);
            columnStructure[12] = new SqlMetaData("pcp_name", SqlDbType.VarChar, 255);
            columnStructure[13] = new SqlMetaData("pcp_group_id", SqlDbType.VarChar, 255);
            columnStructure[14] = new SqlMetaData("pcp_group_name", SqlDbType.VarChar, 255);
            columnStructure[15] = new SqlMetaData("pregnant", SqlDbType.VarChar, 255);
            // age_band at 38 is a separate column from age at 3, and each is filled from its own
            // property.
            columnStructure[16] = new SqlMetaData("delivered", SqlDbType.VarChar, 255);
            columnStructure[17] = new SqlMetaData("low_birthweight", SqlDbType.VarChar, 255);
            // pharmacy_cost_band and total_cost_band at 40 and 41 are their own columns with their
            // own properties, separate from the pharmacy_cost and total_cost values at 18 and 19
            // and from untruncated_total_cost at 39.
            columnStructure[18] = new SqlMetaData("pharmacy_cost", SqlDbType.VarChar, 255);
            columnStructure[19] = new SqlMetaData("total_cost", SqlDbType.VarChar, 255);
            columnStructure[20] = new SqlMetaData("inpatient_hospitalization_count", SqlDbType.VarChar, 255);
            columnStructure[21] = new SqlMetaData("inpatient_hospitalization_days", SqlDbType.VarChar, 255);
            // Indices 44 through 49 are two sets of three concurrent risk columns, each ordered
            // unscaled_, rescaled_, local_. Names are used exactly as written, with upper-case ACG
            // at 44 and 45 but lower-case acg at 46.
            columnStructure[22] = new SqlMetaData("emergency_visit_count", SqlDbType.VarChar, 255);
            columnStructure[23] = new SqlMetaData("dialysis_service", SqlDbType.VarChar, 255);
            columnStructure[24] = new SqlMetaData("nursing_service", SqlDbType.VarChar, 255);
            columnStructure[25] = new SqlMetaData("major_procedure", SqlDbType.VarChar, 255);
            columnStructure[26] = new SqlMetaData("cancer_treatment", SqlDbType.VarChar, 255);
            columnStructure[27] = new SqlMetaData("care_management_program", SqlDbType.VarChar, 255);
            // Indices 50 through 54 cover total cost and 55 through 59 repeat the same five for
            // pharmacy cost, in matching order: unscaled_ predicted risk, rescaled_ predicted
            // risk, predicted range, rank_probability_high_ and reference_probability_high_.
            columnStructure[28] = new SqlMetaData("date_of_birth", SqlDbType.VarChar, 255);
            columnStructure[29] = new SqlMetaData("psychotherapy_service", SqlDbType.VarChar, 255);
            columnStructure[30] = new SqlMetaData("mechanical_ventilation", SqlDbType.VarChar, 255);
            columnStructure[31] = new SqlMetaData("cal_ssa", SqlDbType.VarChar, 255);
            columnStructure[32] = new SqlMetaData("all_cause_inpatient_hospitalization_count", SqlDbType.VarChar, 255);
            columnStructure[33] = new SqlMetaData("unplanned_inpatient_hospitalization_count", SqlDbType.VarChar, 255);
            columnStructure[34] = new SqlMetaData("readmission_30_day_count", SqlDbType.VarChar, 255);
            columnStructure[35] = new SqlMetaData("unplanned_readmission_30_day_count", SqlDbType.VarChar, 255);
            columnStructure[36] = new SqlMetaData("observation_stay", SqlDbType.VarChar, 255);
            columnStructure[37] = new SqlMetaData("observation_day_count", SqlDbType.VarChar, 255);
            columnStructure[38] = new SqlMetaData("age_band", SqlDbType.VarChar, 255);
            columnStructure[39] = new SqlMetaData("untruncated_total_cost", SqlDbType.VarChar, 255);
            columnStructure[40] = new SqlMetaData("pharmacy_cost_band", SqlDbType.VarChar, 255);
            columnStructure[41] = new SqlMetaData("total_cost_band", SqlDbType.VarChar, 255);
            columnStructure[42] = new SqlMetaData("acg_code", SqlDbType.VarChar, 255);
            columnStructure[43] = new SqlMetaData("resource_utilization_band", SqlDbType.VarChar, 255);
            columnStructure[44] = new SqlMetaData("unscaled_ACG_concurrent_risk", SqlDbType.VarChar, 255);
            columnStructure[45] = new SqlMetaData("rescaled_ACG_concurrent_risk", SqlDbType.VarChar, 255);
            columnStructure[46] = new SqlMetaData("local_acg_concurrent_risk", SqlDbType.VarChar, 255);
            columnStructure[47] = new SqlMetaData("unscaled_concurrent_risk", SqlDbType.VarChar, 255);
            columnStructure[48] = new SqlMetaData("rescaled_concurrent_risk", SqlDbType.VarChar, 255);
            columnStructure[49] = new SqlMetaData("local_age_gender_concurrent_risk", SqlDbType.VarChar, 255);
            columnStructure[50] = new SqlMetaData("unscaled_total_cost_predicted_risk", SqlDbType.VarChar, 255);
            columnStructure[51] = new SqlMetaData("rescaled_total_cost_predicted_risk", SqlDbType.VarChar, 255);
            // Indices 74 through 82 are the code-list columns, adg_codes through lab_markers. They
            // are declared with the same 255 length as the single-value columns.
            columnStructure[52] = new SqlMetaData("predicted_total_cost_range", SqlDbType.VarChar, 255);
            columnStructure[53] = new SqlMetaData("rank_probability_high_total_cost", SqlDbType.VarChar, 255);
            columnStructure[54] = new SqlMetaData("reference_probability_high_total_cost", SqlDbType.VarChar, 255);
            columnStructure[55] = new SqlMetaData("unscaled_pharmacy_cost_predicted_risk", SqlDbType.VarChar, 255);
            columnStructure[56] = new SqlMetaData("rescaled_pharmacy_cost_predicted_risk", SqlDbType.VarChar, 255);
            columnStructure[57] = new SqlMetaData("predicted_pharmacy_cost_range", SqlDbType.VarChar, 255);
            columnStructure[58] = new SqlMetaData("rank_probability_high_pharmacy_cost", SqlDbType.VarChar, 255);
            columnStructure[59] = new SqlMetaData("reference_probability_high_pharmacy_cost", SqlDbType.VarChar, 255);
            columnStructure[60] = new SqlMetaData("high_risk_unexpected_pharmacy_cost", SqlDbType.VarChar, 255);
            columnStructure[61] = new SqlMetaData("probability_unexpected_pharmacy_cost", SqlDbType.VarChar, 255);
            // Indices 84 through 89 are the probability_ columns, placed after the code lists and
            // before the per-condition section.
            columnStructure[62] = new SqlMetaData("probability_persistent_high_user", SqlDbType.VarChar, 255);
            columnStructure[63] = new SqlMetaData("major_adg_count", SqlDbType.VarChar, 255);
            columnStructure[64] = new SqlMetaData("hospital_dominant_morbidity_types", SqlDbType.VarChar, 255);
            columnStructure[65] = new SqlMetaData("pregnancy_without_delivery", SqlDbType.VarChar, 255);
            columnStructure[66] = new SqlMetaData("chronic_condition_count", SqlDbType.VarChar, 255);
            columnStructure[67] = new SqlMetaData("diagnoses_used", SqlDbType.VarChar, 255);
            // age_rel_macular_degeneration_condition stands alone at 90. From 91 onward, each
            // condition repeats a fixed block of five columns in the order _condition, _rx_gaps,
            // _mpr, _csa, _untreated_rx.
            columnStructure[68] = new SqlMetaData("frailty_flag", SqlDbType.VarChar, 255);
            columnStructure[69] = new SqlMetaData("frailty_concepts", SqlDbType.VarChar, 255);
            columnStructure[70] = new SqlMetaData("frailty_concept_count", SqlDbType.VarChar, 255);
            columnStructure[71] = new SqlMetaData("concomitant_opioid_user", SqlDbType.VarChar, 255);
            columnStructure[72] = new SqlMetaData("chronic_opioid_user", SqlDbType.VarChar, 255);
            columnStructure[73] = new SqlMetaData("opioid_dependent", SqlDbType.VarChar, 255);
            columnStructure[74] = new SqlMetaData("adg_codes", SqlDbType.VarChar, 255);
            columnStructure[75] = new SqlMetaData("adg_vector", SqlDbType.VarChar, 255);
            columnStructure[76] = new SqlMetaData("edc_codes", SqlDbType.VarChar, 255);
            columnStructure[77] = new SqlMetaData("medc_codes", SqlDbType.VarChar, 255);
            columnStructure[78] = new SqlMetaData("rxmg_codes", SqlDbType.VarChar, 255);
            columnStructure[79] = new SqlMetaData("medical_rxmg_codes", SqlDbType.VarChar, 255);
            columnStructure[80] = new SqlMetaData("pharmacy_rxmg_codes", SqlDbType.VarChar, 255);
            columnStructure[81] = new SqlMetaData("major_rxmg_codes", SqlDbType.VarChar, 255);
            columnStructure[82] = new SqlMetaData("lab_markers", SqlDbType.VarChar, 255);
            columnStructure[83] = new SqlMetaData("active_ingredient_count", SqlDbType.VarChar, 255);
            // diabetes takes six columns, 106 through 111, because it adds a trailing _lab after
            // the usual five; every condition after it is shifted by one.
            columnStructure[84] = new SqlMetaData("probability_ip_hosp", SqlDbType.VarChar, 255);
            columnStructure[85] = new SqlMetaData("probability_ip_hosp_6mos", SqlDbType.VarChar, 255);
            columnStructure[86] = new SqlMetaData("probability_icu_hosp", SqlDbType.VarChar, 255);
            columnStructure[87] = new SqlMetaData("probability_injury_hosp", SqlDbType.VarChar, 255);
            columnStructure[88] = new SqlMetaData("probability_extended_hosp", SqlDbType.VarChar, 255);
            columnStructure[89] = new SqlMetaData("probability_unplanned_30_day_readmission", SqlDbType.VarChar, 255);
            columnStructure[90] = new SqlMetaData("age_rel_macular_degeneration_condition", SqlDbType.VarChar, 255);
            columnStructure[91] = new SqlMetaData("bipolar_disorder_condition", SqlDbType.VarChar, 255);
            columnStructure[92] = new SqlMetaData("bipolar_disorder_rx_gaps", SqlDbType.VarChar, 255);
            columnStructure[93] = new SqlMetaData("bipolar_disorder_mpr", SqlDbType.VarChar, 255);
            columnStructure[94] = new SqlMetaData("bipolar_disorder_csa", SqlDbType.VarChar, 255);
            columnStructure[95] = new SqlMetaData("bipolar_disorder_untreated_rx", SqlDbType.VarChar, 255);
            columnStructure[96] = new SqlMetaData("congestive_heart_failure_condition", SqlDbType.VarChar, 255);
            columnStructure[97] = new SqlMetaData("congestive_heart_failure_rx_gaps", SqlDbType.VarChar, 255);
            columnStructure[98] = new SqlMetaData("congestive_heart_failure_mpr", SqlDbType.VarChar, 255);
            columnStructure[99] = new SqlMetaData("congestive_heart_failure_csa", SqlDbType.VarChar, 255);
            // disorders_of_lipid_metabolism is the second six-column block, 122 through 127,
            // ending with _lab. This puts hypertension at 128 rather than 127.
            columnStructure[100] = new SqlMetaData("congestive_heart_failure_untreated_rx", SqlDbType.VarChar, 255);
            columnStructure[101] = new SqlMetaData("depression_condition", SqlDbType.VarChar, 255);
            columnStructure[102] = new SqlMetaData("depression_rx_gaps", SqlDbType.VarChar, 255);
            columnStructure[103] = new SqlMetaData("depression_mpr", SqlDbType.VarChar, 255);
            columnStructure[104] = new SqlMetaData("depression_csa", SqlDbType.VarChar, 255);
            columnStructure[105] = new SqlMetaData("depression_untreated_rx", SqlDbType.VarChar, 255);
            columnStructure[106] = new SqlMetaData("diabetes_condition", SqlDbType.VarChar, 255);
            columnStructure[107] = new SqlMetaData("diabetes_rx_gaps", SqlDbType.VarChar, 255);
            columnStructure[108] = new SqlMetaData("diabetes_mpr", SqlDbType.VarChar, 255);
            columnStructure[109] = new SqlMetaData("diabetes_csa", SqlDbType.VarChar, 255);
            columnStructure[110] = new SqlMetaData("diabetes_untreated_rx", SqlDbType.VarChar, 255);
            columnStructure[111] = new SqlMetaData("diabetes_lab", SqlDbType.VarChar, 255);
            columnStructure[112] = new SqlMetaData("glaucoma_condition", SqlDbType.VarChar, 255);
            columnStructure[113] = new SqlMetaData("glaucoma_rx_gaps", SqlDbType.VarChar, 255);
            columnStructure[114] = new SqlMetaData("glaucoma_mpr", SqlDbType.VarChar, 255);
            columnStructure[115] = new SqlMetaData("glaucoma_csa", SqlDbType.VarChar, 255);
            columnStructure[116] = new SqlMetaData("glaucoma_untreated_rx", SqlDbType.VarChar, 255);
            columnStructure[117] = new SqlMetaData("human_immunodeficiency_virus_condition", SqlDbType.VarChar, 255);
            columnStructure[118] = new SqlMetaData("human_immunodeficiency_virus_rx_gaps", SqlDbType.VarChar, 255);
            columnStructure[119] = new SqlMetaData("human_immunodeficiency_virus_mpr", SqlDbType.VarChar, 255);
            columnStructure[120] = new SqlMetaData("human_immunodeficiency_virus_csa", SqlDbType.VarChar, 255);
            columnStructure[121] = new SqlMetaData("human_immunodeficiency_virus_untreated_rx", SqlDbType.VarChar, 255);
            columnStructure[122] = new SqlMetaData("disorders_of_lipid_metabolism_condition", SqlDbType.VarChar, 255);
            columnStructure[123] = new SqlMetaData("disorders_of_lipid_metabolism_rx_gaps", SqlDbType.VarChar, 255);
            columnStructure[124] = new SqlMetaData("disorders_of_lipid_metabolism_mpr", SqlDbType.VarChar, 255);
            columnStructure[125] = new SqlMetaData("disorders_of_lipid_metabolism_csa", SqlDbType.VarChar, 255);
            columnStructure[126] = new SqlMetaData("disorders_of_lipid_metabolism_untreated_rx", SqlDbType.VarChar, 255);
            columnStructure[127] = new SqlMetaData("disorders_of_lipid_metabolism_lab", SqlDbType.VarChar, 255);
            columnStructure[128] = new SqlMetaData("hypertension_condition", SqlDbType.VarChar, 255);
            columnStructure[129] = new SqlMetaData("hypertension_rx_gaps", SqlDbType.VarChar, 255);
            columnStructure[130] = new SqlMetaData("hypertension_mpr", SqlDbType.VarChar, 255);
            columnStructure[131] = new SqlMetaData("hypertension_csa", SqlDbType.VarChar, 255);
            columnStructure[132] = new SqlMetaData("hypertension_untreated_rx", SqlDbType.VarChar, 255);
            columnStructure[133] = new SqlMetaData("hypothyroidism_condition", SqlDbType.VarChar, 255);
            columnStructure[134] = new SqlMetaData("hypothyroidism_rx_gaps", SqlDbType.VarChar, 255);
            columnStructure[135] = new SqlMetaData("hypothyroidism_mpr", SqlDbType.VarChar, 255);
            columnStructure[136] = new SqlMetaData("hypothyroidism_csa", SqlDbType.VarChar, 255);
            columnStructure[137] = new SqlMetaData("hypothyroidism_untreated_rx", SqlDbType.VarChar, 255);
            columnStructure[138] = new SqlMetaData("immuno_suppression_transplant_condition", SqlDbType.VarChar, 255);
            columnStructure[139] = new SqlMetaData("immuno_suppression_transplant_rx_gaps", SqlDbType.VarChar, 255);
            columnStructure[140] = new SqlMetaData("immuno_suppression_transplant_mpr", SqlDbType.VarChar, 255);
            columnStructure[141] = new SqlMetaData("immuno_suppression_transplant_csa", SqlDbType.VarChar, 255);
            columnStructure[142] = new SqlMetaData("immuno_suppression_transplant_untreated_rx", SqlDbType.VarChar, 255);
            columnStructure[143] = new SqlMetaData("ischemic_heart_disease_condition", SqlDbType.VarChar, 255);
            columnStructure[144] = new SqlMetaData("ischemic_heart_disease_rx_gaps", SqlDbType.VarChar, 255);
            columnStructure[145] = new SqlMetaData("ischemic_heart_disease_mpr", SqlDbType.VarChar, 255);
            columnStructure[146] = new SqlMetaData("ischemic_heart_disease_csa", SqlDbType.VarChar, 255);
            columnStructure[147] = new SqlMetaData("ischemic_heart_disease_untreated_rx", SqlDbType.VarChar, 255);
            columnStructure[148] = new SqlMetaData("osteoporosis_condition", SqlDbType.VarChar, 255);
            columnStructure[149] = new SqlMetaData("osteoporosis_rx_gaps", SqlDbType.VarChar, 255);
            columnStructure[150] = new SqlMetaData("osteoporosis_mpr", SqlDbType.VarChar, 255);
            // seizure_disorders, 173 through 177, is the last full five-column block. The
            // conditions from 178 to 183 have only a _condition column, plus a _lab column for
            // chronic_renal_failure and deficiency_anemia.
            columnStructure[151] = new SqlMetaData("osteoporosis_csa", SqlDbType.VarChar, 255);
            columnStructure[152] = new SqlMetaData("osteoporosis_untreated_rx", SqlDbType.VarChar, 255);
            columnStructure[153] = new SqlMetaData("parkinsons_disease_condition", SqlDbType.VarChar, 255);
            columnStructure[154] = new SqlMetaData("parkinsons_disease_rx_gaps", SqlDbType.VarChar, 255);
            columnStructure[155] = new SqlMetaData("parkinsons_disease_mpr", SqlDbType.VarChar, 255);
            columnStructure[156] = new SqlMetaData("parkinsons_disease_csa", SqlDbType.VarChar, 255);
            columnStructure[157] = new SqlMetaData("parkinsons_disease_untreated_rx", SqlDbType.VarChar, 255);
            columnStructure[158] = new SqlMetaData("persistent_asthma_condition", SqlDbType.VarChar, 255);
            columnStructure[159] = new SqlMetaData("persistent_asthma_rx_gaps", SqlDbType.VarChar, 255);
            columnStructure[160] = new SqlMetaData("persistent_asthma_mpr", SqlDbType.VarChar, 255);
            columnStructure[161] = new SqlMetaData("persistent_asthma_csa", SqlDbType.VarChar, 255);
            // total_rx_gaps is a single column after the per-condition section, separate from each
            // condition's own _rx_gaps column.
            columnStructure[162] = new SqlMetaData("persistent_asthma_untreated_rx", SqlDbType.VarChar, 255);
            // Indices 185 through 198 are provider and care columns, with the six care_density_
            // columns at 193 through 198.
            columnStructure[163] = new SqlMetaData("rheumatoid_arthritis_condition", SqlDbType.VarChar, 255);
            columnStructure[164] = new SqlMetaData("rheumatoid_arthritis_rx_gaps", SqlDbType.VarChar, 255);
            columnStructure[165] = new SqlMetaData("rheumatoid_arthritis_mpr", SqlDbType.VarChar, 255);
            columnStructure[166] = new SqlMetaData("rheumatoid_arthritis_csa", SqlDbType.VarChar, 255);
            columnStructure[167] = new SqlMetaData("rheumatoid_arthritis_untreated_rx", SqlDbType.VarChar, 255);
            columnStructure[168] = new SqlMetaData("schizophrenia_condition", SqlDbType.VarChar, 255);
            columnStructure[169] = new SqlMetaData("schizophrenia_rx_gaps", SqlDbType.VarChar, 255);
            columnStructure[170] = new SqlMetaData("schizophrenia_mpr", SqlDbType.VarChar, 255);
            columnStructure[171] = new SqlMetaData("schizophrenia_csa", SqlDbType.VarChar, 255);
            columnStructure[172] = new SqlMetaData("schizophrenia_untreated_rx", SqlDbType.VarChar, 255);
            columnStructure[173] = new SqlMetaData("seizure_disorders_condition", SqlDbType.VarChar, 255);
            columnStructure[174] = new SqlMetaData("seizure_disorders_rx_gaps", SqlDbType.VarChar, 255);
            columnStructure[175] = new SqlMetaData("seizure_disorders_mpr", SqlDbType.VarChar, 255);
            columnStructure[176] = new SqlMetaData("seizure_disorders_csa", SqlDbType.VarChar, 255);
            // Indices 199 through 213 are the fifteen hhs_ columns, and 214 through 226 are the
            // thirteen cms_ columns. Both groups have their own _exclude_from_risk_adjustment,
            // _cc_codes, _hcc_codes, _risk_score and member-month columns, so a value meant for
            // one group must not be written into the other group's ordinal.
            columnStructure[177] = new SqlMetaData("seizure_disorders_untreated_rx", SqlDbType.VarChar, 255);
            columnStructure[178] = new SqlMetaData("chronic_obstructive_pulmonary_disease_condition", SqlDbType.VarChar, 255);
            columnStructure[179] = new SqlMetaData("chronic_renal_failure_condition", SqlDbType.VarChar, 255);
            columnStructure[180] = new SqlMetaData("chronic_renal_failure_lab", SqlDbType.VarChar, 255);
            columnStructure[181] = new SqlMetaData("low_back_pain_condition", SqlDbType.VarChar, 255);
            columnStructure[182] = new SqlMetaData("deficiency_anemia_condition", SqlDbType.VarChar, 255);
            columnStructure[183] = new SqlMetaData("deficiency_anemia_lab", SqlDbType.VarChar, 255);
            columnStructure[184] = new SqlMetaData("total_rx_gaps", SqlDbType.VarChar, 255);
            columnStructure[185] = new SqlMetaData("majority_source_of_care_percent", SqlDbType.VarChar, 255);
            columnStructure[186] = new SqlMetaData("majority_source_of_care_providers", SqlDbType.VarChar, 255);
            columnStructure[187] = new SqlMetaData("unique_provider_count", SqlDbType.VarChar, 255);
            columnStructure[188] = new SqlMetaData("specialty_count", SqlDbType.VarChar, 255);
            columnStructure[189] = new SqlMetaData("generalist_seen", SqlDbType.VarChar, 255);
            columnStructure[190] = new SqlMetaData("generalist_visit_count", SqlDbType.VarChar, 255);
            columnStructure[191] = new SqlMetaData("management_visit_count", SqlDbType.VarChar, 255);
            columnStructure[192] = new SqlMetaData("coordination_risk", SqlDbType.VarChar, 255);
            columnStructure[193] = new SqlMetaData("care_density_ratio", SqlDbType.VarChar, 255);
            columnStructure[194] = new SqlMetaData("care_density_quantile", SqlDbType.VarChar, 255);
            columnStructure[195] = new SqlMetaData("care_density_bottom_quartile_cutoff", SqlDbType.VarChar, 255);
            columnStructure[196] = new SqlMetaData("care_density_top_quartile_cutoff", SqlDbType.VarChar, 255);
            columnStructure[197] = new SqlMetaData("care_density_cost_saving_ratio", SqlDbType.VarChar, 255);
            columnStructure[198] = new SqlMetaData("care_density_cost_saving_range", SqlDbType.VarChar, 255);
            columnStructure[199] = new SqlMetaData("hhs_market", SqlDbType.VarChar, 255);
            columnStructure[200] = new SqlMetaData("hhs_rating_area", SqlDbType.VarChar, 255);
            columnStructure[201] = new SqlMetaData("hhs_risk_pool", SqlDbType.VarChar, 255);
            columnStructure[202] = new SqlMetaData("hhs_metal_level", SqlDbType.VarChar, 255);
            columnStructure[203] = new SqlMetaData("hhs_csr_indicator", SqlDbType.VarChar, 255);
            columnStructure[204] = new SqlMetaData("hhs_model", SqlDbType.VarChar, 255);
            // warning_codes is the last column, at index 227, which is why the array above has
            // length 228.
            columnStructure[205] = new SqlMetaData("hhs_exclude_from_risk_adjustment", SqlDbType.VarChar, 255);
            columnStructure[206] = new SqlMetaData("hhs_cc_codes", SqlDbType.VarChar, 255);
            columnStructure[207] = new SqlMetaData("hhs_hcc_codes", SqlDbType.VarChar, 255);
            columnStructure[208] = new SqlMetaData("hhs_risk_score", SqlDbType.VarChar, 255);
            columnStructure[209] = new SqlMetaData("hhs_csr_adjusted_risk_score", SqlDbType.VarChar, 255);
            columnStructure[210] = new SqlMetaData("hhs_member_months", SqlDbType.VarChar, 255);
            columnStructure[211] = new SqlMetaData("hhs_billable_member_months", SqlDbType.VarChar, 255);
            columnStructure[212] = new SqlMetaData("hhs_total_member_months", SqlDbType.VarChar, 255);
            columnStructure[213] = new SqlMetaData("hhs_total_billable_member_months", SqlDbType.VarChar, 255);
            columnStructure[214] = new SqlMetaData("cms_factor_type", SqlDbType.VarChar, 255);
            columnStructure[215] = new SqlMetaData("cms_medicaid_eligible", SqlDbType.VarChar, 255);
            columnStructure[216] = new SqlMetaData("cms_orig_rsn_for_entitlement", SqlDbType.VarChar, 255);
            columnStructure[217] = new SqlMetaData("cms_lti_status", SqlDbType.VarChar, 255);
            columnStructure[218] = new SqlMetaData("cms_pace_status", SqlDbType.VarChar, 255);
            columnStructure[219] = new SqlMetaData("cms_model", SqlDbType.VarChar, 255);
            columnStructure[220] = new SqlMetaData("cms_sub_model", SqlDbType.VarChar, 255);
            columnStructure[221] = new SqlMetaData("cms_exclude_from_risk_adjustment", SqlDbType.VarChar, 255);
            columnStructure[222] = new SqlMetaData("cms_cc_codes", SqlDbType.VarChar, 255);
            columnStructure[223] = new SqlMetaData("cms_hcc_codes", SqlDbType.VarChar, 255);
            columnStructure[224] = new SqlMetaData("cms_risk_score", SqlDbType.VarChar, 255);
            columnStructure[225] = new SqlMetaData("cms_member_months", SqlDbType.VarChar, 255);
            columnStructure[226] = new SqlMetaData("cms_total_member_months", SqlDbType.VarChar, 255);
            columnStructure[227] = new SqlMetaData("warning_codes", SqlDbType.VarChar, 255);

            // One record per list element, in list order. Nothing is filtered, merged or
            // reordered, and duplicate models, even the same object twice, produce duplicate rows.
            // With an empty list the loop body never runs and the enumeration ends with zero
            // records.
            foreach (var row in _inputData)
            {
                // A new SqlDataRecord is created for every row instead of reusing one, so each
                // yielded record keeps its own values even if a caller holds on to earlier
                // records. Every record is built from the same columnStructure array filled above.
                var point = new SqlDataRecord(columnStructure);

                // Values are assigned by ordinal only; the names in columnStructure play no part
                // in this mapping. Each ordinal here must match the index at which the same column
                // was declared above. Swapping two ordinals would put one property's value at the
                // other column's position, with no compile-time error.
                point.SetValue(0, row.patient_id);
                point.SetValue(1, row.outpatient_visit_count);
                point.SetValue(2, row.sex);
                point.SetValue(3, row.age);
                point.SetValue(4, row.line_of_business);
                point.SetValue(5, row.pcp_id);
                point.SetValue(6, row.company);
                point.SetValue(7, row.product);
                point.SetValue(8, row.employer_group_id);
                point.SetValue(9, row.employer_group_name);
                point.SetValue(10, row.benefit_plan);
                point.SetValue(11, row.health_system);
                point.SetValue(12, row.pcp_name);
                point.SetValue(13, row.pcp_group_id);
                point.SetValue(14, row.pcp_group_name);
                point.SetValue(15, row.pregnant);
                point.SetValue(16, row.delivered);
                point.SetValue(17, row.low_birthweight);
                point.SetValue(18, row.pharmacy_cost);
                point.SetValue(19, row.total_cost);
                point.SetValue(20, row.inpatient_hospitalization_count);
                point.SetValue(21, row.inpatient_hospitalization_days);
                point.SetValue(22, row.emergency_visit_count);
                point.SetValue(23, row.dialysis_service);
                point.SetValue(24, row.nursing_service);
                point.SetValue(25, row.major_procedure);
                point.SetValue(26, row.cancer_treatment);
                point.SetValue(27, row.care_management_program);
                point.SetValue(28, row.date_of_birth);
                point.SetValue(29, row.psychotherapy_service);
                point.SetValue(30, row.mechanical_ventilation);
                point.SetValue(31, row.cal_ssa);
                point.SetValue(32, row.all_cause_inpatient_hospitalization_count);
                point.SetValue(33, row.unplanned_inpatient_hospitalization_count);
                point.SetValue(34, row.readmission_30_day_count);
                point.SetValue(35, row.unplanned_readmission_30_day_count);
                point.SetValue(36, row.observation_stay);
                point.SetValue(37, row.observation_day_count);
                point.SetValue(38, row.age_band);
                point.SetValue(39, row.untruncated_total_cost);
                point.SetValue(40, row.pharmacy_cost_band);
                point.SetValue(41, row.total_cost_band);
                point.SetValue(42, row.acg_code);
                point.SetValue(43, row.resource_utilization_band);
                point.SetValue(44, row.unscaled_ACG_concurrent_risk);
                point.SetValue(45, row.rescaled_ACG_concurrent_risk);
                point.SetValue(46, row.local_acg_concurrent_risk);
                point.SetValue(47, row.unscaled_concurrent_risk);
                point.SetValue(48, row.rescaled_concurrent_risk);
                point.SetValue(49, row.local_age_gender_concurrent_risk);
                // Ordinals 50 through 59 follow the same two parallel groups of five as the
                // schema, total cost first and then pharmacy cost.
                point.SetValue(50, row.unscaled_total_cost_predicted_risk);
                point.SetValue(51, row.rescaled_total_cost_predicted_risk);
                point.SetValue(52, row.predicted_total_cost_range);
                point.SetValue(53, row.rank_probability_high_total_cost);
                point.SetValue(54, row.reference_probability_high_total_cost);
                point.SetValue(55, row.unscaled_pharmacy_cost_predicted_risk);
                point.SetValue(56, row.rescaled_pharmacy_cost_predicted_risk);
                point.SetValue(57, row.predicted_pharmacy_cost_range);
                point.SetValue(58, row.rank_probability_high_pharmacy_cost);
                point.SetValue(59, row.reference_probability_high_pharmacy_cost);
                point.SetValue(60, row.high_risk_unexpected_pharmacy_cost);
                point.SetValue(61, row.probability_unexpected_pharmacy_cost);
                point.SetValue(62, row.probability_persistent_high_user);
                point.SetValue(63, row.major_adg_count);
                point.SetValue(64, row.hospital_dominant_morbidity_types);
                point.SetValue(65, row.pregnancy_without_delivery);
                point.SetValue(66, row.chronic_condition_count);
                point.SetValue(67, row.diagnoses_used);
                point.SetValue(68, row.frailty_flag);
                point.SetValue(69, row.frailty_concepts);
                point.SetValue(70, row.frailty_concept_count);
                point.SetValue(71, row.concomitant_opioid_user);
                point.SetValue(72, row.chronic_opioid_user);
                point.SetValue(73, row.opioid_dependent);
                // Ordinals 74 through 82 copy the code-list properties as single values; this
                // class does no joining or splitting of lists.
                point.SetValue(74, row.adg_codes);
                point.SetValue(75, row.adg_vector);
                point.SetValue(76, row.edc_codes);
                point.SetValue(77, row.medc_codes);
                point.SetValue(78, row.rxmg_codes);
                point.SetValue(79, row.medical_rxmg_codes);
                point.SetValue(80, row.pharmacy_rxmg_codes);
                point.SetValue(81, row.major_rxmg_codes);
                point.SetValue(82, row.lab_markers);
                point.SetValue(83, row.active_ingredient_count);
                point.SetValue(84, row.probability_ip_hosp);
                point.SetValue(85, row.probability_ip_hosp_6mos);
                point.SetValue(86, row.probability_icu_hosp);
                point.SetValue(87, row.probability_injury_hosp);
                point.SetValue(88, row.probability_extended_hosp);
                point.SetValue(89, row.probability_unplanned_30_day_readmission);
                // Ordinal 90 is the single column before the repeating per-condition blocks that
                // start at 91.
                point.SetValue(90, row.age_rel_macular_degeneration_condition);
                point.SetValue(91, row.bipolar_disorder_condition);
                point.SetValue(92, row.bipolar_disorder_rx_gaps);
                point.SetValue(93, row.bipolar_disorder_mpr);
                point.SetValue(94, row.bipolar_disorder_csa);
                point.SetValue(95, row.bipolar_disorder_untreated_rx);
                point.SetValue(96, row.congestive_heart_failure_condition);
                point.SetValue(97, row.congestive_heart_failure_rx_gaps);
                point.SetValue(98, row.congestive_heart_failure_mpr);
                point.SetValue(99, row.congestive_heart_failure_csa);
                point.SetValue(100, row.congestive_heart_failure_untreated_rx);
                point.SetValue(101, row.depression_condition);
                point.SetValue(102, row.depression_rx_gaps);
                point.SetValue(103, row.depression_mpr);
                point.SetValue(104, row.depression_csa);
                point.SetValue(105, row.depression_untreated_rx);
                point.SetValue(106, row.diabetes_condition);
                point.SetValue(107, row.diabetes_rx_gaps);
                point.SetValue(108, row.diabetes_mpr);
                point.SetValue(109, row.diabetes_csa);
                point.SetValue(110, row.diabetes_untreated_rx);
                // Ordinal 111 is diabetes_lab, the sixth field of the diabetes block, matching the
                // schema entry at the same index.
                point.SetValue(111, row.diabetes_lab);
                point.SetValue(112, row.glaucoma_condition);
                point.SetValue(113, row.glaucoma_rx_gaps);
                point.SetValue(114, row.glaucoma_mpr);
                point.SetValue(115, row.glaucoma_csa);
                point.SetValue(116, row.glaucoma_untreated_rx);
                point.SetValue(117, row.human_immunodeficiency_virus_condition);
                point.SetValue(118, row.human_immunodeficiency_virus_rx_gaps);
                point.SetValue(119, row.human_immunodeficiency_virus_mpr);
                point.SetValue(120, row.human_immunodeficiency_virus_csa);
                point.SetValue(121, row.human_immunodeficiency_virus_untreated_rx);
                point.SetValue(122, row.disorders_of_lipid_metabolism_condition);
                point.SetValue(123, row.disorders_of_lipid_metabolism_rx_gaps);
                point.SetValue(124, row.disorders_of_lipid_metabolism_mpr);
                point.SetValue(125, row.disorders_of_lipid_metabolism_csa);
                point.SetValue(126, row.disorders_of_lipid_metabolism_untreated_rx);
                // Ordinal 127 is the lipid block's _lab value. For example, hypertension then
                // starts at 128, not the 126 that five-column blocks from 91 would give, because
                // of the two extra _lab columns.
                point.SetValue(127, row.disorders_of_lipid_metabolism_lab);
                point.SetValue(128, row.hypertension_condition);
                point.SetValue(129, row.hypertension_rx_gaps);
                point.SetValue(130, row.hypertension_mpr);
                point.SetValue(131, row.hypertension_csa);
                point.SetValue(132, row.hypertension_untreated_rx);
                point.SetValue(133, row.hypothyroidism_condition);
                point.SetValue(134, row.hypothyroidism_rx_gaps);
                point.SetValue(135, row.hypothyroidism_mpr);
                point.SetValue(136, row.hypothyroidism_csa);
                point.SetValue(137, row.hypothyroidism_untreated_rx);
                point.SetValue(138, row.immuno_suppression_transplant_condition);
                point.SetValue(139, row.immuno_suppression_transplant_rx_gaps);
                point.SetValue(140, row.immuno_suppression_transplant_mpr);
                point.SetValue(141, row.immuno_suppression_transplant_csa);
                point.SetValue(142, row.immuno_suppression_transplant_untreated_rx);
                point.SetValue(143, row.ischemic_heart_disease_condition);
                point.SetValue(144, row.ischemic_heart_disease_rx_gaps);
                point.SetValue(145, row.ischemic_heart_disease_mpr);
                point.SetValue(146, row.ischemic_heart_disease_csa);
                point.SetValue(147, row.ischemic_heart_disease_untreated_rx);
                point.SetValue(148, row.osteoporosis_condition);
                point.SetValue(149, row.osteoporosis_rx_gaps);
                point.SetValue(150, row.osteoporosis_mpr);
                point.SetValue(151, row.osteoporosis_csa);
                point.SetValue(152, row.osteoporosis_untreated_rx);
                point.SetValue(153, row.parkinsons_disease_condition);
                point.SetValue(154, row.parkinsons_disease_rx_gaps);
                point.SetValue(155, row.parkinsons_disease_mpr);
                point.SetValue(156, row.parkinsons_disease_csa);
                point.SetValue(157, row.parkinsons_disease_untreated_rx);
                point.SetValue(158, row.persistent_asthma_condition);
                point.SetValue(159, row.persistent_asthma_rx_gaps);
                point.SetValue(160, row.persistent_asthma_mpr);
                point.SetValue(161, row.persistent_asthma_csa);
                point.SetValue(162, row.persistent_asthma_untreated_rx);
                point.SetValue(163, row.rheumatoid_arthritis_condition);
                point.SetValue(164, row.rheumatoid_arthritis_rx_gaps);
                point.SetValue(165, row.rheumatoid_arthritis_mpr);
                point.SetValue(166, row.rheumatoid_arthritis_csa);
                point.SetValue(167, row.rheumatoid_arthritis_untreated_rx);
                point.SetValue(168, row.schizophrenia_condition);
                point.SetValue(169, row.schizophrenia_rx_gaps);
                point.SetValue(170, row.schizophrenia_mpr);
                point.SetValue(171, row.schizophrenia_csa);
                point.SetValue(172, row.schizophrenia_untreated_rx);
                point.SetValue(173, row.seizure_disorders_condition);
                point.SetValue(174, row.seizure_disorders_rx_gaps);
                point.SetValue(175, row.seizure_disorders_mpr);
                point.SetValue(176, row.seizure_disorders_csa);
                point.SetValue(177, row.seizure_disorders_untreated_rx);
                // Ordinals 178 through 183 leave the five-column pattern: each condition here sets
                // only the columns it declared, so the ordinals advance by one or two per
                // condition.
                point.SetValue(178, row.chronic_obstructive_pulmonary_disease_condition);
                point.SetValue(179, row.chronic_renal_failure_condition);
                point.SetValue(180, row.chronic_renal_failure_lab);
                point.SetValue(181, row.low_back_pain_condition);
                point.SetValue(182, row.deficiency_anemia_condition);
                point.SetValue(183, row.deficiency_anemia_lab);
                // Ordinal 184, total_rx_gaps, follows directly after deficiency_anemia_lab at 183.
                point.SetValue(184, row.total_rx_gaps);
                point.SetValue(185, row.majority_source_of_care_percent);
                point.SetValue(186, row.majority_source_of_care_providers);
                point.SetValue(187, row.unique_provider_count);
                point.SetValue(188, row.specialty_count);
                point.SetValue(189, row.generalist_seen);
                point.SetValue(190, row.generalist_visit_count);
                point.SetValue(191, row.management_visit_count);
                point.SetValue(192, row.coordination_risk);
                point.SetValue(193, row.care_density_ratio);
                point.SetValue(194, row.care_density_quantile);
                point.SetValue(195, row.care_density_bottom_quartile_cutoff);
                point.SetValue(196, row.care_density_top_quartile_cutoff);
                point.SetValue(197, row.care_density_cost_saving_ratio);
                point.SetValue(198, row.care_density_cost_saving_range);
                point.SetValue(199, row.hhs_market);
                point.SetValue(200, row.hhs_rating_area);
                point.SetValue(201, row.hhs_risk_pool);
                point.SetValue(202, row.hhs_metal_level);
                point.SetValue(203, row.hhs_csr_indicator);
                point.SetValue(204, row.hhs_model);
                point.SetValue(205, row.hhs_exclude_from_risk_adjustment);
                point.SetValue(206, row.hhs_cc_codes);
                point.SetValue(207, row.hhs_hcc_codes);
                point.SetValue(208, row.hhs_risk_score);
                point.SetValue(209, row.hhs_csr_adjusted_risk_score);
                point.SetValue(210, row.hhs_member_months);
                point.SetValue(211, row.hhs_billable_member_months);
                point.SetValue(212, row.hhs_total_member_months);
                point.SetValue(213, row.hhs_total_billable_member_months);
                // The cms_ values run from 214 to 226, in the same order as their schema entries.
                point.SetValue(214, row.cms_factor_type);
                point.SetValue(215, row.cms_medicaid_eligible);
                point.SetValue(216, row.cms_orig_rsn_for_entitlement);
                point.SetValue(217, row.cms_lti_status);
                point.SetValue(218, row.cms_pace_status);
                point.SetValue(219, row.cms_model);
                point.SetValue(220, row.cms_sub_model);
                point.SetValue(221, row.cms_exclude_from_risk_adjustment);
                point.SetValue(222, row.cms_cc_codes);
                point.SetValue(223, row.cms_hcc_codes);
                point.SetValue(224, row.cms_risk_score);
                point.SetValue(225, row.cms_member_months);
                point.SetValue(226, row.cms_total_member_months);
                // The final SetValue uses ordinal 227, the last valid index for a 228-column
                // record.
                point.SetValue(227, row.warning_codes);

                // Hands the filled record to the caller and suspends the loop. The next list
                // element is read only when the caller asks for another record, so rows are
                // produced one at a time as the command streams them rather than all being built
                // up front.
                yield return point;
            }
        }

        /// <summary>
        /// Non-generic IEnumerable.GetEnumerator, required because IEnumerable&lt;T&gt; derives
        /// from IEnumerable. It is implemented explicitly, so it is reachable only through the
        /// non-generic interface.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // Delegates to the generic iterator, so both interfaces produce the same records in
            // the same order, and each call starts a new enumeration.
            return GetEnumerator();
        }

        /// <summary>
        /// Builds the table-valued parameter that carries the rows. The parameter name, the server
        /// table type name and the Structured type all have to match what the command on the other
        /// side expects. Each call creates a new SqlParameter pointing at this same instance, so
        /// the rows come from the list as it is when the command runs, not when this method is
        /// called.
        /// </summary>
        public SqlParameter GetSQLParameter()
        {
            // The instance itself is the parameter value, and no records exist yet. TypeName and
            // SqlDbType are set in the object initializer, which runs after the constructor, so
            // Structured is the type that ends up on the parameter whatever the constructor set
            // from the value.
            return new SqlParameter("@ImportTable", this)
            {
                TypeName = "PS.udtACGPatientTempImportStructure",
                SqlDbType = SqlDbType.Structured
            };
        }

    }
}
