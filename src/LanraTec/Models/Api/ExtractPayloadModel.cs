/*
 * Carries twenty resume points, one last-stored ID per record type, plus a Message string. An
 * ExtractInitialDetailModel holds one of these in its ExtractPayloadModel property.
 */
namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// The last stored ID of each record type, where the extractor resumes, and a load message.
    /// </summary>
    public class ExtractPayloadModel
    {
        /// <summary>
        /// Every ID here is an int that reads 0 when unset, so a record type with nothing stored
        /// yet and one that was never filled in look alike.
        /// </summary>
        public int      LastPatientID               { get; set; }
        public int      LastStaffID                 { get; set; }
        public int      LastAllergicReactionRecordID { get; set; }
        public int      LastAppointmentDateID       { get; set; }
        public int      LastClinicalHistoryID       { get; set; }
        public int      LastConsultationID          { get; set; }
        public int      LastDocumentID              { get; set; }
        public int      LastImmunisationID          { get; set; }
        public int      LastPatientVisitID          { get; set; }
        public int      LastMBSBilledRecordID       { get; set; }
        public int      LastMedicationID            { get; set; }
        public int      LastObservationID           { get; set; }
        public int      LastPathologyRequestID      { get; set; }
        public int      LastPathologyResultID       { get; set; }
        public int      LastPatientLifestyleID      { get; set; }
        public int      LastPregnancyID             { get; set; }
        public int      LastPrescriptionID          { get; set; }
        public int      LastVisitReasonID           { get; set; }
        public int      LastPapSmearID              { get; set; }
        public int      LastBirthID                 { get; set; }
        /// <summary>
        /// This is free text with no fixed format here, and it is null unless set.
        /// </summary>
        public string   Message                     { get; set; }
    }
}
