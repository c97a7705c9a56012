/*
 * Numbers the twenty record tables of an extraction from 1 to 20 and gives most of them extra
 * names. An alias is only another name for the same number, not a further table.
 */
namespace LanraTec.Models.Enumerations
{
    using System;

    /// <summary>
    /// The record tables of an extraction. Each value is the table's ID in the platform database
    /// (sent as ExtractionTableID), so the values must not change; the aliases below are the other
    /// names the code gives the same tables.
    /// </summary>
    public enum ExtractionTable
    {
        /// <summary>
        /// No member equals 0, so default(ExtractionTable), for example an uninitialised field, is
        /// 0 and matches no table; Enum.IsDefined returns false for it.
        /// </summary>
        Patient                     = 1,
        Staff                       = 2,
        PathologyRequest            = 3,
        PatientVisit                = 4,
        AllergicReaction            = 5,
        AppointmentDate             = 6,
        ClinicalHistory             = 7,
        Consultation                = 8,
        Document                    = 9,
        Immunisation                = 10,
        MBSBilledRecord             = 11,
        Medication                  = 12,
        Observation                 = 13,
        PathologyResult             = 14,
        PatientLifestyle            = 15,
        Pregnancy                   = 16,
        Prescription                = 17,
        VisitReason                 = 18,
        PapSmear                    = 19,
        Birth                       = 20,

        /// <summary>
        /// Aliases share the numeric value of their target, so Visit == PatientVisit is true and
        /// both cast to 4. ToString on such a value may print any of the names that share it, and a
        /// switch cannot list two aliases of one table as separate cases.
        /// </summary>
        PathologyRequests           = PathologyRequest,
        Pathologies                 = PathologyRequest,
        PatientVisits               = PatientVisit,
        Visit                       = PatientVisit,
        MedicalEpisode              = PatientVisit,
        Allergies                   = AllergicReaction,
        AllergyReaction             = AllergicReaction,
        Appointments                = AppointmentDate,
        SocialHistory               = ClinicalHistory,
        /// <summary>
        /// Allergen resolves to 7 (ClinicalHistory), not 5 (AllergicReaction), and Referral below
        /// resolves to 18 (VisitReason).
        /// </summary>
        Allergen                    = ClinicalHistory,
        Consultations               = Consultation,
        Encounter                   = Consultation,
        Documents                   = Document,
        Immunisations               = Immunisation,
        MBSBilled                   = MBSBilledRecord,
        /// <summary>
        /// MBSBilled and MbsBilled differ only in case, so Enum.Parse with ignoreCase set yields 11
        /// whichever one it matches.
        /// </summary>
        MbsBilled                   = MBSBilledRecord,
        MBSRecords                  = MBSBilledRecord,
        BilledService               = MBSBilledRecord,
        Medications                 = Medication,
        Observations                = Observation,
        VitalSign                   = Observation,
        PathologyResults            = PathologyResult,
        PatientLifestyles           = PatientLifestyle,
        Lifestyle                   = PatientLifestyle,
        Pregnancies                 = Pregnancy,
        Prescriptions               = Prescription,
        VisitReasons                = VisitReason,
        Referral                    = VisitReason,
        PapSmears                   = PapSmear,
        Births                      = Birth,
        BirthRecord                 = Birth,
    }
}
