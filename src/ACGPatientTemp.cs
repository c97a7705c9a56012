/// <summary>
/// Typed subset of an extract row: counts, age, line of business and utilization band are int and
/// the hospitalization probability is decimal, so a raw text value must parse to these types before
/// it can land here.
/// </summary>
public class ACGPatientTemp
{
    /// <summary>
    /// Carries the patient identifier, which the raw record holds as patient_id; only identically
    /// named members line up under AutoMapper's default name matching, so this one needs an
    /// explicit mapping.
    /// </summary>
    public string UID                                               { get; set; } // Patient ID
    /// <summary>
    /// A value that does not parse as a whole number cannot be stored here, so such rows fail
    /// conversion rather than keeping their text.
    /// </summary>
    public int    outpatient_visit_count                            { get; set; } // Total Clinic Encounters
    public string sex                                               { get; set; } // Gender
    public int    age                                               { get; set; } // Age
    public int    line_of_business                                  { get; set; } // Lines of Business
    public string age_band                                          { get; set; } // Age Band
    public int    resource_utilization_band                         { get; set; } // Resource Utilization Band
    public int    chronic_condition_count                           { get; set; } // Chronic Conditions Identified
    public string edc_codes                                         { get; set; } // Expected Drug Cost Categories Identified
    public int    active_ingredient_count                           { get; set; } // Unique Drug Concepts Identified
    /// <summary>
    /// Decimal keeps the probability exactly as written, with no binary rounding; 0.125 stays
    /// 0.125.
    /// </summary>
    public decimal probability_ip_hosp                              { get; set; } // Probable to be Hospitalized
    /// <summary>
    /// This and the other condition members stay strings, so whatever text the extract uses for an
    /// indicator passes through unchanged.
    /// </summary>
    public string age_rel_macular_degeneration_condition           { get; set; } // Age at First Event - Age Related Macular Degeneration Condition
    public string bipolar_disorder_condition                        { get; set; } // Bipolar Disorder Indicator
    public string congestive_heart_failure_condition                { get; set; } // Congestive Heart Failure Indicator
    public string depression_condition                              { get; set; } // Depression Indicator
    public string diabetes_condition                                { get; set; } // Diabetes Indicator
    public string glaucoma_condition                                { get; set; } // Glaucoma Indicator
    public string human_immunodeficiency_virus_condition            { get; set; } // Human Immunodeficiency Virus Indicator
    public string disorders_of_lipid_metabolism_condition           { get; set; } // Hyperlipidemia Indicator
    /// <summary>
    /// The only adherence-gap column carried over; the gaps for every other condition stay in the
    /// raw record only.
    /// </summary>
    public string disorders_of_lipid_metabolism_rx_gaps             { get; set; } // Rx Adherence Gaps - Disorders of Lipid Metabolism
    public string hypertension_condition                            { get; set; } // Hypertension Indicator
    public string hypothyroidism_condition                          { get; set; } // Hypothyroidism Indicator
    public string immuno_suppression_transplant_condition           { get; set; } // Immunosuppression Indicator - Transplant
    public string ischemic_heart_disease_condition                  { get; set; } // Ischemic Heart Disease Indicator
    public string osteoporosis_condition                            { get; set; } // Osteoporosis Indicator
    public string parkinsons_disease_condition                      { get; set; } // Parkinson's Disease Indicator
    public string persistent_asthma_condition                       { get; set; } // Persistent Asthma Indicator
    public string rheumatoid_arthritis_condition                    { get; set; } // Rheumatoid Arthritis Indicator
    public string schizophrenia_condition                           { get; set; } // Schizophrenia Indicator
    public string seizure_disorders_condition                       { get; set; } // Seizure Disorders Indicator
    public string chronic_obstructive_pulmonary_disease_condition   { get; set; } // CHRONIC OBSTRUCTIVE PULMONARY DISEASE
    public string chronic_renal_failure_condition                   { get; set; } // CHRONIC RENAL FAILURE
    public string low_back_pain_condition                           { get; set; } // LOW BACK PAIN
}
