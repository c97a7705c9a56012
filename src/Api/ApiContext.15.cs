/*
 * Provides the extract API's database operations for a single practice, using Entity Framework raw
 * SQL and stored procedures in the API schema. GetSQLQueries turns a set of data-type flags into
 * stored procedure arguments and returns the queries to run. InsertExtractedData takes one
 * extracted batch and loads each table in a fixed order: patients, then staff, then the tables
 * whose loaders receive patient, staff, consultation, pathology request and medication ID maps
 * that are shared across the steps. After each load it refreshes the practice's record counts, and
 * it fills an ExtractPayloadModel with the highest ID per table and a summary message. The
 * remaining methods read and update a practice's extract settings, reset record counts and clear
 * appointment dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Data;
using LanraTec.Models.Enumerations;
using AutoMapper;
using System.Data.Common;
using System.Data.Entity.Infrastructure;
using System.Data.Entity;
using LanraTec.Data.Api.Entities;
using LanraTec.Models.Api;
using LanraTec.Data.PracticeSoftware;

namespace LanraTec.Data.Api
{
    public sealed partial class ApiContext : BaseDbContext
    {
        #region Public Methods

        /// <summary>
        /// Runs the query-list procedure with one 1/0 flag per data type and materialises the rows.
        /// Some flags are widened so that data a later table depends on is also requested. For
        /// example, PathologyRequests false with PathologyResults true still sends
        /// IncludePathologyRequests = 1. Patient visits follow the same rule for MBSBilled, and
        /// pregnancies for Births. ExtractionRequired drives both IncludePatients and IncludeStaff.
        /// </summary>
        public List<SQLQuery> GetSQLQueries(SQLQueryNewDataModel newDataModel)
        {
            const string procName = @"[API].[GetSQLQueryList]";
            try
            {
                // The placeholders are bound by the names of the SqlParameter objects below, and
                // their order here is the argument order of the procedure. Adding a flag means
                // changing both the string and the parameter list.
                const string sqlCommand = @"EXEC " + procName + " @PracticeID, @IncludePatients, @IncludeAllergicReactions,@IncludeAppointmentDates,@IncludeClinicalHistory,@IncludeConsultations, @IncludeDocuments,@IncludeImmunisations,@IncludeMBSBilledRecords,@IncludeMedications,@IncludeObservations,@IncludePathologyRequests,@IncludePathologyResults,@IncludePatientLifestyles,@IncludePatientVisits,@IncludePregnancies, @IncludePrescriptions, @IncludeVisitReasons, @IncludeStaff, @IncludePapSmears, @IncludeBirths";
                var orderedQueriesResult = this.Database.SqlQuery<SQLQuery>(sqlCommand
                                                                                    , new SqlParameter("PracticeID", newDataModel.PracticeID)
                                                                                    , new SqlParameter("IncludePatients", newDataModel.ExtractionRequired ? 1 : 0)
                                                                                    , new SqlParameter("IncludeAllergicReactions", newDataModel.AllergicReactions ? 1 : 0)
                                                                                    , new SqlParameter("IncludeAppointmentDates", newDataModel.AppointmentDates ? 1 : 0)
                                                                                    , new SqlParameter("IncludeClinicalHistory", newDataModel.ClinicalHistories ? 1 : 0)
                                                                                    , new SqlParameter("IncludeConsultations", newDataModel.Consultations ? 1 : 0)
                                                                                    , new SqlParameter("IncludeDocuments", newDataModel.Documents ? 1 : 0)
                                                                                    , new SqlParameter("IncludeImmunisations", newDataModel.Immunisations ? 1 : 0)
                                                                                    , new SqlParameter("IncludeMBSBilledRecords", newDataModel.MBSBilled ? 1 : 0)
                                                                                    , new SqlParameter("IncludeMedications", newDataModel.Medications ? 1 : 0)
                                                                                    , new SqlParameter("IncludeObservations", newDataModel.Observations ? 1 : 0)
                                                                                    , new SqlParameter("IncludePathologyRequests", (newDataModel.PathologyRequests == true || newDataModel.PathologyResults == true) ? 1 : 0)
                                                                                    , new SqlParameter("IncludePathologyResults", newDataModel.PathologyResults ? 1 : 0)
                                                                                    , new SqlParameter("IncludePatientLifestyles", newDataModel.PatientLifestyles ? 1 : 0)
                                                                                    , new SqlParameter("IncludePatientVisits", (newDataModel.PatientVisits == true || newDataModel.MBSBilled == true) ? 1 : 0)
                                                                                    , new SqlParameter("IncludePregnancies", (newDataModel.Pregnancies == true || newDataModel.Births == true) ? 1 : 0)
                                                                                    , new SqlParameter("IncludePrescriptions", newDataModel.Prescriptions ? 1 : 0)
                                                                                    , new SqlParameter("IncludeVisitReasons", newDataModel.VisitReasons ? 1 : 0)
                                                                                    , new SqlParameter("IncludeStaff", newDataModel.ExtractionRequired ? 1 : 0)
                                                                                    , new SqlParameter("IncludePapSmears", newDataModel.PapSmears ? 1 : 0)
                                                                                    , new SqlParameter("IncludeBirths", newDataModel.Births ? 1 : 0));

                // SqlQuery is deferred, so the procedure only runs at ToList. Keeping this call
                // inside the try means execution errors reach the catch below.
                return orderedQueriesResult.ToList();
            }
            catch (Exception ex)
            {
                // Rewraps the failure with the procedure name. Only the original message is
                // carried over, not the inner exception or its stack trace.
                throw new Exception("GetSQLQueries: Error executing " + procName + ". Error was " + ex.Message);
            }
        }

        /// <summary>
        /// Loads one extract batch for a practice and returns the last IDs and a summary message.
        /// The timing and JSON arguments are passed through unchanged to the payload audit record
        /// at the end. Any exception, including the practice-not-found check, ends in the outer
        /// catch. There it is rethrown with the collected error lines, so a failure partway leaves
        /// earlier tables already inserted.
        /// </summary>
        public ExtractPayloadModel InsertExtractedData(ExtractModel model, int practiceID, int maxPatientID, string payloadJson, string json, TimeSpan compressionTime, TimeSpan transferTime, TimeSpan decompressionTime, DateTime apiStartTime)
        {
            // Declared outside the try so the catch can still report whatever the load steps added
            // before the failure.
            List<string> errors = new List<string>();
            try
            {
                TimeSpan totalElapsedTime = new TimeSpan(0);
                TimeSpan totalElapsedTime2 = new TimeSpan(0);
                // SingleOrDefault throws if more than one practice has this ID. That case is
                // wrapped by the outer catch just like a missing practice.
                var practice = Practices.SingleOrDefault(x => x.PracticeID == practiceID);
                if (practice == null)
                {
                    throw new Exception(String.Format("InsertExtractedData: Practice not found or not active for ID {0}", practiceID));
                }

                // LastPatientID is the caller's value, not something read back from the insert.
                // All the other Last…ID fields are filled in table by table below.
                var extractCreate = new ExtractPayloadModel { LastPatientID = maxPatientID };
                // These flags are set only when certain tables actually insert rows. They decide
                // whether the follow-up ACG trigger and alert updates run once, after every table
                // is loaded.
                bool updateACGTrigger = false;
                bool updateAlert = false;

                // The ID maps are passed into several loaders, so anything one step puts in them
                // can be seen by later steps. This is why patients and staff are loaded first,
                // consultations before patient visits and MBS billed records, and pathology
                // requests before pathology results.
                var patientIDs = new Dictionary<int, int>();
                var staffIDs = new Dictionary<int, int>();
                var medicationIDs = new Dictionary<int, int>();
                var consultationIDs = new Dictionary<int, int>();
                var pathologyRequestIDs = new Dictionary<int, int>();
                // Despite its name, this is the running total of rows inserted across all tables.
                // It is reported in the message and passed to the payload record as the inserted
                // count.
                var patientVisitIDX = 0;

                // Starts the timer for the insert phase only; it excludes the practice lookup
                // above and the caller's earlier work.
                var startTime = DateTime.Now;
                // Initial counts are optional. When present, they are written before any table is
                // loaded, so the per-table count refreshes below update an existing set of counts.
                if (model.InitialRecordCounts != null)
                {
                    ProcessInitialRecordCounts(practiceID, model.InitialRecordCounts);
                }

                // Unlike the other tables, the patients step returns a plain count, with no
                // highest ID. The last patient ID therefore comes only from maxPatientID.
                if (model.Patients.Any())
                {
                    patientVisitIDX += ProcessExtractedPatientsViaBulkInsert(model.Patients, practiceID, errors, patientIDs);
                }

                // Called even when no patients arrived, so the stored patient count is refreshed
                // on every batch.
                ProcessCurrentRecordCount(practiceID, ExtractionTable.Patient);

                //Update Practice Details
                UpdatePracticeDetails(practiceID, maxPatientID);

                // Each table follows the same pattern. When rows are present, it bulk inserts,
                // refreshes that table's stored count, adds the inserted count to the total and
                // takes the highest new ID. When the list is empty, it falls back to the highest
                // ID already stored for the practice, so the payload always carries a last ID for
                // every table. For example, an empty Staff list returns the stored staff maximum
                // as LastStaffID.
                if (model.Staff.Any())
                {
                    var staffCreate = ProcessExtractedStaffMembersViaBulkInsert(model.Staff, practiceID, errors, staffIDs);
                    ProcessCurrentRecordCount(practiceID, ExtractionTable.Staff);
                    patientVisitIDX += staffCreate.RecordCount;
                    extractCreate.LastStaffID = staffCreate.MaxID;
                }
                else
                {
                    extractCreate.LastStaffID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.Staff);
                }

                if (model.AllergicReactions.Any())
                {
                    var allergicReactionCreate = ProcessExtractedAllergicReactionsViaBulkInsert(model.AllergicReactions, practiceID, errors, patientIDs, staffIDs);
                    ProcessCurrentRecordCount(practiceID, ExtractionTable.AllergicReaction);
                    patientVisitIDX += allergicReactionCreate.RecordCount;
                    extractCreate.LastAllergicReactionRecordID = allergicReactionCreate.MaxID;
                }
                else
                {
                    extractCreate.LastAllergicReactionRecordID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.AllergicReaction);
                }
                // This table has no ProcessCurrentRecordCount call, so the stored appointment date
                // count is not refreshed here.
                if (model.AppointmentDates.Any())
                {
                    var appointmentDateCreate = ProcessExtractedAppointmentDatesViaBulkInsert(model.AppointmentDates, practiceID, errors, patientIDs, staffIDs);
                    patientVisitIDX += appointmentDateCreate.RecordCount;
                    extractCreate.LastAppointmentDateID = appointmentDateCreate.MaxID;
                }
                else
                {
                    extractCreate.LastAppointmentDateID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.AppointmentDate);
                }

                if (model.ClinicalHistories.Any())
                {
                    var clinicalHistoryAccountCreate = ProcessExtractedClinicalHistoriesViaBulkInsert(model.ClinicalHistories, practiceID, errors, patientIDs, staffIDs);
                    ProcessCurrentRecordCount(practiceID, ExtractionTable.ClinicalHistory);
                    patientVisitIDX += clinicalHistoryAccountCreate.RecordCount;
                    extractCreate.LastClinicalHistoryID = clinicalHistoryAccountCreate.MaxID;
                    // A non-empty list is not enough; the flags are set only if rows were actually
                    // inserted. Clinical histories, medications and visit reasons set both flags,
                    // while observations and pathology results set only the alert flag.
                    if (clinicalHistoryAccountCreate.RecordCount > 0)
                    {
                        updateACGTrigger = true;
                        updateAlert = true;
                    }
                }
                else
                {
                    extractCreate.LastClinicalHistoryID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.ClinicalHistory);
                }
                if (model.Consultations.Any())
                {
                    var consultationAccountCreate = ProcessExtractedConsultationsViaBulkInsert(model.Consultations, practiceID, errors, patientIDs, staffIDs);
                    ProcessCurrentRecordCount(practiceID, ExtractionTable.Consultation);
                    patientVisitIDX += consultationAccountCreate.RecordCount;
                    extractCreate.LastConsultationID = consultationAccountCreate.MaxID;
                }
                else
                {
                    extractCreate.LastConsultationID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.Consultation);
                }
                if (model.Documents.Any())
                {
                    var documentAccountCreate = ProcessExtractedDocumentsViaBulkInsert(model.Documents, practiceID, errors, patientIDs, staffIDs);
                    ProcessCurrentRecordCount(practiceID, ExtractionTable.Document);
                    patientVisitIDX += documentAccountCreate.RecordCount;
                    extractCreate.LastDocumentID = documentAccountCreate.MaxID;
                }
                else
                {
                    extractCreate.LastDocumentID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.Document);
                }
                if (model.Immunisations.Any())
                {
                    var immunisationCreate = ProcessExtractedImmunisationsViaBulkInsert(model.Immunisations, practiceID, errors, patientIDs, staffIDs);
                    ProcessCurrentRecordCount(practiceID, ExtractionTable.Immunisation);
                    patientVisitIDX += immunisationCreate.RecordCount;
                    extractCreate.LastImmunisationID = immunisationCreate.MaxID;
                }
                else
                {
                    extractCreate.LastImmunisationID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.Immunisation);
                }
                if (model.PatientVisits.Any())
                {
                    // Receives consultationIDs as well as the patient and staff maps. The MBS
                    // billed step right after gets only consultationIDs.
                    var patientVisitAccountCreate = ProcessExtractedPatientVisitsViaBulkInsert(model.PatientVisits, practiceID, errors, patientIDs, staffIDs, consultationIDs);
                    ProcessCurrentRecordCount(practiceID, ExtractionTable.PatientVisit);
                    patientVisitIDX += patientVisitAccountCreate.RecordCount;
                    extractCreate.LastPatientVisitID = patientVisitAccountCreate.MaxID;
                }
                else
                {
                    extractCreate.LastPatientVisitID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.PatientVisit);
                }

                if (model.MBSBilledRecords.Any())
                {
                    var mbsBilledRecordAccountCreate = ProcessExtractedMBSBilledRecordsViaBulkInsert(model.MBSBilledRecords, practiceID, errors, consultationIDs);
                    ProcessCurrentRecordCount(practiceID, ExtractionTable.MBSBilledRecord);
                    patientVisitIDX += mbsBilledRecordAccountCreate.RecordCount;
                    extractCreate.LastMBSBilledRecordID = mbsBilledRecordAccountCreate.MaxID;
                }
                else
                {
                    extractCreate.LastMBSBilledRecordID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.MBSBilledRecord);
                }
                if (model.Medications.Any())
                {
                    var medicationAccountCreate = ProcessExtractedMedicationsViaBulkInsert(model.Medications, practiceID, errors, patientIDs, staffIDs);
                    ProcessCurrentRecordCount(practiceID, ExtractionTable.Medication);
                    patientVisitIDX += medicationAccountCreate.RecordCount;
                    extractCreate.LastMedicationID = medicationAccountCreate.MaxID;
                    if (medicationAccountCreate.RecordCount > 0)
                    {
                        updateACGTrigger = true;
                        updateAlert = true;
                    }
                }
                else
                {
                    extractCreate.LastMedicationID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.Medication);
                }
                if (model.Observations.Any())
                {
                    var observationAccountCreate = ProcessExtractedObservationsViaBulkInsert(model.Observations, practiceID, errors, patientIDs, staffIDs);
                    ProcessCurrentRecordCount(practiceID, ExtractionTable.Observation);
                    patientVisitIDX += observationAccountCreate.RecordCount;
                    extractCreate.LastObservationID = observationAccountCreate.MaxID;
                    if (observationAccountCreate.RecordCount > 0)
                    {
                        updateAlert = true;
                    }
                }
                else
                {
                    extractCreate.LastObservationID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.Observation);
                }
                if (model.PathologyRequests.Any())
                {
                    // The pathology request map goes to this step and to the pathology results
                    // step that follows, which receives it as its only ID map. This links the two
                    // steps and fixes their order.
                    var pathologyRequestCreate = ProcessExtractedPathologyRequestsViaBulkInsert(model.PathologyRequests, practiceID, errors, patientIDs, pathologyRequestIDs, staffIDs);
                    ProcessCurrentRecordCount(practiceID, ExtractionTable.PathologyRequest);
                    patientVisitIDX += pathologyRequestCreate.RecordCount;
                    extractCreate.LastPathologyRequestID = pathologyRequestCreate.MaxID;
                }
                else
                {
                    extractCreate.LastPathologyRequestID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.PathologyRequest);
                }
                if (model.PathologyResults.Any())
                {
                    var pathologyResultAccountCreate = ProcessExtractedPathologyResultRecordsViaBulkInsert(model.PathologyResults, practiceID, errors, pathologyRequestIDs);
                    ProcessCurrentRecordCount(practiceID, ExtractionTable.PathologyResult);
                    patientVisitIDX += pathologyResultAccountCreate.RecordCount;
                    extractCreate.LastPathologyResultID = pathologyResultAccountCreate.MaxID;
                    if (pathologyResultAccountCreate.RecordCount > 0)
                    {
                        updateAlert = true;
                    }
                }
                else
                {
                    extractCreate.LastPathologyResultID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.PathologyResult);
                }
                if (model.PatientLifestyleRecords.Any())
                {
                    var patientLifestyleCreate = ProcessExtractedPatientLifeStylesViaBulkInsert(model.PatientLifestyleRecords, practiceID, errors, patientIDs);
                    ProcessCurrentRecordCount(practiceID, ExtractionTable.PatientLifestyle);
                    patientVisitIDX += patientLifestyleCreate.RecordCount;
                    extractCreate.LastPatientLifestyleID = patientLifestyleCreate.MaxID;
                }
                else
                {
                    extractCreate.LastPatientLifestyleID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.PatientLifestyle);
                }
                if (model.Pregnancy.Any())
                {
                    // Pregnancies and births are both given medicationIDs. The medications step
                    // above does not receive this map.
                    var patientPregnancyCreate = ProcessExtractedPregnanciesViaBulkInsert(model.Pregnancy, practiceID, errors, patientIDs, medicationIDs);
                    ProcessCurrentRecordCount(practiceID, ExtractionTable.Pregnancy);
                    patientVisitIDX += patientPregnancyCreate.RecordCount;
                    extractCreate.LastPregnancyID = patientPregnancyCreate.MaxID;
                }
                else
                {
                    extractCreate.LastPregnancyID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.Pregnancy);
                }
                if (model.Prescription.Any())
                {
                    var prescriptionAccountCreate = ProcessExtractedPrescriptionsViaBulkInsert(model.Prescription, practiceID, errors, patientIDs, staffIDs);
                    ProcessCurrentRecordCount(practiceID, ExtractionTable.Prescription);
                    patientVisitIDX += prescriptionAccountCreate.RecordCount;
                    extractCreate.LastPrescriptionID = prescriptionAccountCreate.MaxID;
                }
                else
                {
                    extractCreate.LastPrescriptionID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.Prescription);
                }

                if (model.VisitReasons.Any())
                {
                    var visitReasonAccountCreate = ProcessExtractedVisitReasonsViaBulkInsert(model.VisitReasons, practiceID, errors, patientIDs, staffIDs);
                    ProcessCurrentRecordCount(practiceID, ExtractionTable.VisitReason);
                    patientVisitIDX += visitReasonAccountCreate.RecordCount;
                    extractCreate.LastVisitReasonID = visitReasonAccountCreate.MaxID;
                    if (visitReasonAccountCreate.RecordCount > 0)
                    {
                        updateACGTrigger = true;
                        updateAlert = true;
                    }
                }
                else
                {
                    extractCreate.LastVisitReasonID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.VisitReason);
                }
                if (model.PapSmears.Any())
                {
                    var papSmearAccountCreate = ProcessExtractedPapSmearsViaBulkInsert(model.PapSmears, practiceID, errors, patientIDs, staffIDs);
                    ProcessCurrentRecordCount(practiceID, ExtractionTable.PapSmear);
                    patientVisitIDX += papSmearAccountCreate.RecordCount;
                    extractCreate.LastPapSmearID = papSmearAccountCreate.MaxID;
                }
                else
                {
                    extractCreate.LastPapSmearID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.PapSmear);
                }
                if (model.Births.Any())
                {
                    var birthAccountCreate = ProcessExtractedBirthsViaBulkInsert(model.Births, practiceID, errors, patientIDs, medicationIDs);
                    ProcessCurrentRecordCount(practiceID, ExtractionTable.Birth);
                    patientVisitIDX += birthAccountCreate.RecordCount;
                    extractCreate.LastBirthID = birthAccountCreate.MaxID;
                }
                else
                {
                    extractCreate.LastBirthID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.Birth);
                }

                // Runs once, after every table has loaded. It is given the raw medication, visit
                // reason and clinical history lists from the batch, not the inserted rows.
                if (updateACGTrigger)
                {
                    //Update ACG trigger for changed patients
                    ProcessACGTriggerPatientRecords(practiceID, model.Medications, model.VisitReasons, model.ClinicalHistories, errors);
                }

                if (updateAlert)
                {
                    UpdateAlertAtRiskPatients(practiceID, model);
                }

                // The first duration covers only the insert phase. The second runs from the
                // caller's apiStartTime, so it also covers the transfer and decompression that
                // happened before this method was called.
                totalElapsedTime = (DateTime.Now - startTime);
                totalElapsedTime2 = (DateTime.Now - apiStartTime);
                // Records the batch in the payload audit for the practice, together with the
                // practice's AuditExtract setting, both JSON bodies, the inserted total and all
                // five durations.
                CreatePracticeExtractionPayload(practiceID, practice.AuditExtract, payloadJson, json, model, totalElapsedTime, patientVisitIDX, compressionTime,  transferTime, decompressionTime, totalElapsedTime2);

                // N0 rounds the milliseconds and adds group separators in the current culture. For
                // example, 1500 rows in 2345.6 ms gives "Inserted 1500 records in 2,346
                // milliseconds." (the count has no format, so it gets no separator).
                string message = String.Format("Inserted {0} records in {1:N0} milliseconds.", patientVisitIDX, totalElapsedTime.TotalMilliseconds);

                // The error lines that the load steps added do not stop the batch. They are
                // appended to the success message one per line, after a newline.
                if (errors.Any())
                {
                    message += "\n";
                    foreach (string e in errors)
                    {
                        message += e + "\n";
                    }
                }
                extractCreate.Message = message;
                return extractCreate;
            }
            catch (Exception ex)
            {
                // Builds the same newline-separated error list as the success path. The caller
                // then sees both the failing exception's message and any row-level errors gathered
                // before it.
                string error = String.Empty;
                if (errors.Any())
                {
                    error += "\n";
                    foreach (string e in errors)
                    {
                        error += e + "\n";
                    }
                }

                // Only the message text is kept; the original exception is not attached as an
                // inner exception.
                throw new Exception("InsertExtractedData: Error occurred " + ex.Message + " - errors found " + error);
            }

        }

        /// <summary>
        /// Deletes a practice's appointment dates through the stored procedure. It uses its own
        /// SqlConnection built from the context's connection string rather than the context's open
        /// connection.
        /// </summary>
        public void DeleteAppointmentDatesForPractice(int practiceID)
        {
            const string procName = @"[API].[DeleteAppointmentDatesForPractice]";

            // Declared outside the try so the finally block can close it even when Open or the
            // command fails. The null-conditional handles a failure inside the SqlConnection
            // constructor.
            SqlConnection sqlConn = null;
            try
            {
                sqlConn = new SqlConnection(this.Database.Connection.ConnectionString);
                sqlConn.Open();

                var sqlCommand = new SqlCommand(procName, sqlConn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                // Allows up to 300 seconds, which is longer than SqlCommand's default of 30.
                sqlCommand.CommandTimeout = 300;
                // With CommandType.StoredProcedure, the parameter is matched by name to the
                // procedure's @PracticeID argument.
                sqlCommand.Parameters.Add(new SqlParameter("PracticeID", practiceID));

                Console.WriteLine("{0} -- Calling proc to read and import the data...", DateTime.Now);
                sqlCommand.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                // Opening, running or timing out all end here. Each is rethrown with the procedure
                // name and the original message only.
                throw new Exception("DeleteAppointmentDatesForPractice: Error executing " + procName + ". Error was " + ex.Message);
            }
            finally
            {
                sqlConn?.Close();
            }

        }

        /// <summary>
        /// Writes the full set of initial per-table counts for a practice in one procedure call.
        /// InsertExtractedData calls it only when the batch includes initial counts, and before any
        /// table is loaded.
        /// </summary>
        private void ProcessInitialRecordCounts(int practiceID, ExtractInitialRecordCountModel model)
        {
            // Arguments are positional in the EXEC string and bound by parameter name. The order
            // of the placeholders must match the procedure's signature, while the order of the
            // SqlParameter list does not matter.
            this.Database.ExecuteSqlCommand("EXEC [API].[CreatePracticeRecordCounts] @PracticeID, @PatientCount, @StaffCount,@PathologyRequestCount,@PatientVisitCount,@AllergicReactionCount,@ClinicalHistoryCount,@ConsultationCount,@DocumentCount,@ImmunisationCount,@MBSBilledRecordCount,@MedicationCount,@ObservationCount, @PathologyResultCount, @PatientLifeStyleCount, @PregnancyCount, @PrescriptionCount, @VisitReasonCount, @PapSmearCount, @BirthCount"
                , new SqlParameter("PracticeID", practiceID)
                , new SqlParameter("PatientCount", model.PatientCount)
                , new SqlParameter("StaffCount", model.StaffCount)
                , new SqlParameter("PathologyRequestCount", model.PathologyRequestCount)
                , new SqlParameter("PatientVisitCount", model.PatientVisitCount)
                , new SqlParameter("AllergicReactionCount", model.AllergicReactionRecordCount)
                , new SqlParameter("ClinicalHistoryCount", model.ClinicalHistoryCount)
                , new SqlParameter("ConsultationCount", model.ConsultationCount)
                , new SqlParameter("DocumentCount", model.DocumentCount)
                , new SqlParameter("ImmunisationCount", model.ImmunisationCount)
                , new SqlParameter("MBSBilledRecordCount", model.MBSBilledRecordCount)
                , new SqlParameter("MedicationCount", model.MedicationCount)
                , new SqlParameter("ObservationCount", model.ObservationCount)
                , new SqlParameter("PathologyResultCount", model.PathologyResultCount)
                , new SqlParameter("PatientLifestyleCount", model.PatientLifestyleCount)
                , new SqlParameter("PregnancyCount", model.PregnancyCount)
                , new SqlParameter("PrescriptionCount", model.PrescriptionCount)
                , new SqlParameter("VisitReasonCount", model.VisitReasonCount)
                , new SqlParameter("PapSmearCount", model.PapSmearCount)
                , new SqlParameter("BirthCount", model.BirthCount));
        }

        /// <summary>
        /// Asks the procedure to update the stored count for one table. The table is identified by
        /// the numeric value of the ExtractionTable enum, so those values must stay in step with
        /// the IDs the procedure expects.
        /// </summary>
        private void ProcessCurrentRecordCount(int practiceID, ExtractionTable extractionTable)
        {
            this.Database.ExecuteSqlCommand("EXEC [API].[UpdatePracticeRecordCount] @PracticeID, @ExtractionTableID"
                , new SqlParameter("PracticeID", practiceID)
                , new SqlParameter("ExtractionTableID", (int)extractionTable));
        }

        /// <summary>
        /// Copies the practice's extract settings into the API model. It reads the values through
        /// GetPracticeExtractValues and sets PracticeID from the argument, not from the entity.
        /// </summary>
        public ExtractPracticeDetailModel GetPracticeExtractionDetails(int practiceID)
        {
            var entity = GetPracticeExtractValues(practiceID);

            // The property reads assume GetPracticeExtractValues returned an entity; a null result
            // would throw NullReferenceException here.
            return new ExtractPracticeDetailModel
            {
                PracticeID = practiceID,
                ExtractPollingPeriod = entity.ExtractPollingPeriod,
                ExtractRecordCount = entity.ExtractRecordCount,
                FirstRunExtractPollingPeriod = entity.FirstRunExtractPollingPeriod,
                FirstRunExtractRecordCount = entity.FirstRunExtractRecordCount,
                ExtractQuietStartHour = entity.ExtractQuietStartHour,
                ExtractQuietEndHour = entity.ExtractQuietEndHour,
                Stopped = entity.Stopped
            };
        }

        /// <summary>
        /// Writes seven extract settings for a practice in one procedure call. Stopped is read by
        /// GetPracticeExtractionDetails but is not sent here, so this call does not pass a value
        /// for it.
        /// </summary>
        public void UpdatePracticeExtractDetails(ExtractPracticeDetailModel model)
        {
            const string procName = @"[API].[UpdatePracticeExtractDetails]";
            try
            {
                // The procedure name is joined into the EXEC text, but every value is passed as a
                // SqlParameter. The placeholder order must match the procedure's argument order.
                this.Database.ExecuteSqlCommand("EXEC " + procName
                                                        + " @PracticeID, @ExtractPollingPeriod, @ExtractRecordCount, @FirstRunExtractPollingPeriod, @FirstRunExtractRecordCount, @ExtractQuietStartHour, @ExtractQuietEndHour"
                                            , new SqlParameter("PracticeID", model.PracticeID)
                                            , new SqlParameter("ExtractPollingPeriod", model.ExtractPollingPeriod)
                                            , new SqlParameter("ExtractRecordCount", model.ExtractRecordCount)
                                            , new SqlParameter("FirstRunExtractPollingPeriod", model.FirstRunExtractPollingPeriod)
                                            , new SqlParameter("FirstRunExtractRecordCount", model.FirstRunExtractRecordCount)
                                            , new SqlParameter("ExtractQuietStartHour", model.ExtractQuietStartHour)
                                            , new SqlParameter("ExtractQuietEndHour", model.ExtractQuietEndHour)
                                            );

            }
            catch (Exception ex)
            {
                // Any failure is rethrown with the procedure name and the original message, just
                // as in the other procedure wrappers in this class.
                throw new Exception("UpdatePracticeExtractDetails: Error executing " + procName + ". Error was " + ex.Message);
            }
        }
        #endregion

    }
}
