/*
 * Connects to the platform API and to a practice software database, looks up one practice by
 * abbreviation, and runs every extraction query the platform supplies against the practice
 * database. From the returned rows it keeps only patients and staff, tags each patient with an
 * external identifier, and uploads the batch. It then prints the checkpoint the platform returns
 * and lists the practice's available reports. Both contexts sit in using blocks, so they are
 * disposed when Main exits, including on an exception. Mapping registration runs before either
 * context is opened.
 */
namespace LanraTec.Example
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using LanraTec.Data.Api;
    using LanraTec.Data.AutoMapper;
    using LanraTec.Data.PracticeSoftware;
    using LanraTec.Models.Api;
    using LanraTec.Models.Enumerations;

    /// <summary>
    /// A caller's part: extract a practice's patients and staff from its Best Practice database
    /// with the platform's queries, send them to the platform, then list the practice's reports.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            AutoMapperConfig.Register();

            using (var api = new ApiContext())
            using (var practiceDatabase = PracticeSoftwareContext.Create("best practice", ConfigurationManager.ConnectionStrings["BestPractice"].ConnectionString))
            {
                PracticeModel practice = api.GetPracticeByAbbreviation("EXAMPLE");
                Console.WriteLine("Practice {0} ({1}, {2})", practice.Name, practice.Id, practice.Package);

                // Every list starts empty, including those this program never fills, so no
                // collection in the uploaded batch is null.
                var batch = new ExtractModel
                {
                    Patients = new List<ExtractPatientModel>(), Staff = new List<ExtractStaffModel>(), AllergicReactions = new List<ExtractAllergicReactionModel>(),
                    AppointmentDates = new List<ExtractAppointmentDateModel>(), ClinicalHistories = new List<ExtractClinicalHistoryModel>(),
                    Consultations = new List<ExtractConsultationModel>(), Documents = new List<ExtractDocumentModel>(), Immunisations = new List<ExtractImmunisationModel>(),
                    PatientVisits = new List<ExtractPatientVisitModel>(), MBSBilledRecords = new List<ExtractMBSBilledRecordModel>(), Medications = new List<ExtractMedicationModel>(),
                    Observations = new List<ExtractObservationModel>(), PathologyRequests = new List<ExtractPathologyRequestModel>(), PathologyResults = new List<ExtractPathologyResultModel>(),
                    PatientLifestyleRecords = new List<ExtractPatientLifestyleModel>(), Pregnancy = new List<ExtractPregnancyModel>(), Prescription = new List<ExtractPrescriptionModel>(),
                    VisitReasons = new List<ExtractVisitReasonModel>(), PapSmears = new List<ExtractPapSmearModel>(), Births = new List<ExtractBirthModel>(), Errors = new List<string>(),
                };

                // The platform hands out the extraction query of each table the practice is asked for.
                foreach (var query in api.GetSQLQueries(new SQLQueryNewDataModel { PracticeID = practice.Id, ExtractionRequired = true }))
                {
                    // The table ID is cast to the ExtractionTable enumeration so the context knows
                    // which table the query text belongs to; one result can hold rows of mixed
                    // model types.
                    var rows = practiceDatabase.ExecuteQueryToModel((ExtractionTable)query.TableID, query.Query);
                    // OfType keeps only rows of the matching model type and drops the rest, so
                    // rows from other tables never reach the batch.
                    batch.Patients.AddRange(rows.OfType<ExtractPatientModel>());
                    batch.Staff.AddRange(rows.OfType<ExtractStaffModel>());
                }
                foreach (var patient in batch.Patients)
                {
                    // The extractor gives each patient the external identifier the platform keys consent on.
                    patient.EID = "EX-" + patient.ID;
                    Console.WriteLine("Patient {0}: status {1}, sex code {2}", patient.ID, patient.PatientStatus, patient.SexCode);
                }
                // Doctors are marked in the list, so staff 3 (a doctor) and 7 print as "Staff: 3
                // (doctor), 7".
                Console.WriteLine("Staff: {0}", String.Join(", ", batch.Staff.Select(staff => staff.ID + (staff.IsDoctor ? " (doctor)" : ""))));

                // Max throws InvalidOperationException when no patient rows were extracted, so an
                // empty extraction stops here before any upload.
                int maxPatientID = batch.Patients.Max(patient => patient.ID);
                // The highest patient ID goes up with the batch. The remaining arguments are empty
                // strings, zero durations and the current local time.
                ExtractPayloadModel checkpoint = api.InsertExtractedData(batch, practice.Id, maxPatientID, "", "", TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, DateTime.Now);
                Console.WriteLine("Checkpoint: last patient {0}, last staff {1}, message \"{2}\"", checkpoint.LastPatientID, checkpoint.LastStaffID, checkpoint.Message);

                foreach (var report in api.GetReportsAvailableForPractice(practice.Id))
                {
                    Console.WriteLine("Report {0}: {1} ({2} priority)", report.ReportID, report.ReportTitle, report.Priority);
                }
            }
        }
    }
}
