/*
 * Imports batches of extracted practice records into the database. Each
 * ProcessExtracted...ViaBulkInsert method translates the source IDs on its records through
 * dictionaries the caller supplies, then drops and reports any record whose IDs have no mapping.
 * It streams the remaining records as one table parameter to an API.Create... stored procedure and
 * logs the elapsed time through CreatePracticeExtractionTiming. The patient visit and pathology
 * request methods also read back old-to-new ID pairs into a mapping dictionary, which the MBS
 * billed record and pathology result methods then use to remap their parent IDs, so each pair must
 * run in that order and share one dictionary. Errors go into the caller's list rather than being
 * thrown, and every method returns the number of records sent and the highest extracted ID it saw.
 */
using LanraTec.Models.Api;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using LanraTec.Models.Enumerations;

namespace LanraTec.Data.Api
{
    public sealed partial class ApiContext : PracticeSoftware.BaseDbContext
    {
        /// <summary>
        /// Sends one UpdatePatientFromConsultation web job request for each distinct PatientID, in
        /// the order the patients first appear. For example, records for patients 7, 7 and 3 give
        /// two requests, one for 7 and then one for 3.
        /// </summary>
        private void CreateConsultationWebJobMessages(List<ExtractConsultationModel> items)
        {
            // Holds the patients already sent, so repeated records for the same patient are
            // skipped. The lookup is a linear search of the list.
            var foundPatientIDs = new List<int>();

            foreach (ExtractConsultationModel extractedRecord in items)
            {
                try
                {
                    // A patient is added to the list only after its send returns. If the send for
                    // patient 7 throws, the next record for patient 7 tries the send again.
                    if (foundPatientIDs.Contains(extractedRecord.PatientID) == false)
                    {
                        SendWebJobRequest(string.Format("UpdatePatientFromConsultation {0}", extractedRecord.PatientID));
                        foundPatientIDs.Add(extractedRecord.PatientID);
                    }
                }
                catch (Exception ex)
                {
                    // An exception stops only the current record. The loop goes on to the next
                    // record, and nothing is rethrown or added to an error list.
                    var innerExceptionMessage = ex.InnerException == null ? string.Empty : ex.InnerException.Message;
                }
            }
        }

        /// <summary>
        /// Remaps patient and checked-by staff IDs in place on the caller's items, then sends the
        /// batch to API.CreateDocuments. Records with a missing mapping are reported in errors and
        /// taken out of items, so they are not imported. Failures are added to errors rather
        /// than thrown, and RecordCount and MaxID stay 0 unless the proc call and timing both
        /// complete.
        /// </summary>
        private ExtractCreateModel ProcessExtractedDocumentsViaBulkInsert(List<ExtractDocumentModel> items, int practiceID, List<string> errors, Dictionary<int, int> patientIDMapping, Dictionary<int, int> staffIDMapping)
        {
            // The start time is taken before the mapping loop, so the logged duration covers
            // remapping, opening the connection and the stored procedure call.
            var startTime = DateTime.Now;
            int recordsProcesses = 0;
            int maxID = 0;
            SqlConnection connection = null;
            try
            {
                // Collects the records that lack a mapping. They are removed after the loop, and
                // their IDs still count toward MaxID.
                var unmapped = new HashSet<ExtractDocumentModel>();
                foreach (var item in items)
                {
                    // A record is kept only if its patient maps and its CheckedByID is either null
                    // or also maps. For example, PatientID 40 mapped to 1040 with CheckedByID null
                    // is kept, and its PatientID becomes 1040.
                    if (patientIDMapping.ContainsKey(item.PatientID) && ((item.CheckedByID == null) || staffIDMapping.ContainsKey((int)item.CheckedByID)))
                    {
                        var newID = patientIDMapping[item.PatientID];
                        // The caller's objects are overwritten in place. Running this again on the
                        // same list would look up the already-translated IDs as if they were
                        // source IDs.
                        item.PatientID = newID;
                        if(item.CheckedByID != null)
                        {
                            var newStaffID = staffIDMapping[(int)item.CheckedByID];
                            item.CheckedByID = newStaffID;
                        }
                    }
                    else
                    {
                        // A record missing both mappings adds two error lines but is left out only
                        // once, because it goes into the set.
                        unmapped.Add(item);
                        if (!patientIDMapping.ContainsKey(item.PatientID))
                        {
                            errors.Add(string.Format("ProcessExtractedDocumentsViaBulkInsert - could not find a patient with id {0}", item.PatientID));
                        }
                        if(item.CheckedByID != null)
                        {
                            if (!staffIDMapping.ContainsKey((int)item.CheckedByID))
                            {
                                errors.Add(string.Format("ProcessExtractedDocumentsViaBulkInsert - could not find a staff member with id {0}", item.CheckedByID));
                            }
                        }
                    }
                }
                // Removal waits until the loop ends because a List cannot be changed during its
                // own foreach. Changing it there would throw InvalidOperationException.
                items.RemoveAll(unmapped.Contains);
                // Opens a separate ADO.NET connection built from the context's connection string.
                // The finally block closes it whether or not the import succeeds.
                connection = new SqlConnection(Database.Connection.ConnectionString);
                connection.Open();

                var command = new SqlCommand("API.CreateDocuments", connection);
                command.CommandType = CommandType.StoredProcedure;
                // Allows the procedure five minutes (300 seconds) before the call times out.
                command.CommandTimeout = (60 * 5);
                command.Parameters.Add(new SqlParameter("PracticeID", practiceID));
                // The remaining records are wrapped into the table parameter. The next line looks
                // it up as "@ImportTable", and if no parameter has that name the indexer throws
                // and the whole import lands in the catch.
                command.Parameters.Add(new FullStreamingDocumentRecord(items).GetSQLParameter());
                // Converting an SqlParameter to a string gives its parameter name, so this logs
                // the name and not the rows.
                Console.WriteLine("Documents parameter " + command.Parameters["@ImportTable"].ToString());
                Console.WriteLine("{0} -- Calling proc to read and import the data...", DateTime.Now);
                // Nothing comes back from this procedure. Only the fact that it finished without
                // throwing is used.
                command.ExecuteNonQuery();

                var dateTimeDifference = DateTime.Now - startTime;
                // The logged count is taken after removal, so it covers only the records actually
                // sent to the procedure.
                CreatePracticeExtractionTiming(practiceID, ExtractionTable.Documents, items.Count, dateTimeDifference);

                // Max throws on an empty list, and the catch below turns that into an error with
                // RecordCount and MaxID left at 0. MaxID is the highest extracted record ID of the
                // batch, records left out included, not a database ID.
                maxID = items.Concat(unmapped).Max(x => x.ID);
                recordsProcesses = items.Count;

            }


            catch (Exception ex)
            {
                // If this is reached after the procedure call, the rows may already be stored even
                // though RecordCount and MaxID return as 0.
                errors.Add("ProcessExtractedDocumentsViaBulkInsert: Error occurred - " + ex.Message);
            }
            finally
            {
                // The null-conditional call is needed because the connection is still null if the
                // mapping loop or the connection constructor threw.
                connection?.Close();
            }

            return new ExtractCreateModel() { RecordCount = recordsProcesses, MaxID = maxID };
        }

        /// <summary>
        /// Works like the document import, except StaffID is a required value here. Every record
        /// needs both a patient mapping and a staff mapping to be sent to API.CreateImmunisations.
        /// </summary>
        private ExtractCreateModel ProcessExtractedImmunisationsViaBulkInsert(List<ExtractImmunisationModel> items, int practiceID, List<string> errors, Dictionary<int, int> patientIDMapping, Dictionary<int, int> staffIDMapping)
            {
            var startTime = DateTime.Now;
            int recordsProcesses = 0;
            int maxID = 0;
            SqlConnection connection = null;
            try
            {
                var unmapped = new HashSet<ExtractImmunisationModel>();
                foreach (var item in items)
                {
                    // Both lookups must succeed before either ID is changed. A record is therefore
                    // never left half-translated.
                    if (patientIDMapping.ContainsKey(item.PatientID) && staffIDMapping.ContainsKey(item.StaffID))
                    {
                        var newID = patientIDMapping[item.PatientID];
                        item.PatientID = newID;
                        var newStaffID = staffIDMapping[item.StaffID];
                        item.StaffID = newStaffID;
                    }
                    else
                    {
                        // A record missing both mappings reports two errors but is counted once in
                        // the set.
                        unmapped.Add(item);
                        if (!patientIDMapping.ContainsKey(item.PatientID))
                        {
                            errors.Add(string.Format("ProcessExtractedImmunisationsViaBulkInsert - could not find a patient with id {0}", item.PatientID));
                        }
                        if (!staffIDMapping.ContainsKey(item.StaffID))
                        {
                            errors.Add(string.Format("ProcessExtractedImmunisationsViaBulkInsert - could not find a staff member with id {0}", item.StaffID));
                        }
                    }
                }
                // The unmapped records are removed from the caller's list. Afterwards the list
                // holds only the records that were sent.
                items.RemoveAll(unmapped.Contains);
                connection = new SqlConnection(Database.Connection.ConnectionString);
                connection.Open();

                var command = new SqlCommand("API.CreateImmunisations", connection);
                command.CommandType = CommandType.StoredProcedure;
                // Allows the procedure five minutes (300 seconds) before the call times out.
                command.CommandTimeout = (60 * 5);
                command.Parameters.Add(new SqlParameter("PracticeID", practiceID));
                command.Parameters.Add(new FullStreamingImmunisationRecord(items).GetSQLParameter());
                Console.WriteLine("{0} -- Calling proc to read and import the data...", DateTime.Now);
                command.ExecuteNonQuery();

                var dateTimeDifference = DateTime.Now - startTime;
                // Records the duration under ExtractionTable.Immunisations, using only the number
                // of records sent.
                CreatePracticeExtractionTiming(practiceID, ExtractionTable.Immunisations, items.Count, dateTimeDifference);

                // For example, with input IDs 5, 9 and 12 where 12 is unmapped, two records are
                // sent, RecordCount is 2 and MaxID is 12. Max throws only when the input list was
                // empty.
                maxID = items.Concat(unmapped).Max(x => x.ID);
                recordsProcesses = items.Count;
            }


            catch (Exception ex)
            {
                errors.Add("ProcessExtractedImmunisationsViaBulkInsert: Error occurred - " + ex.Message);
            }
            finally
            {
                connection?.Close();
            }

            return new ExtractCreateModel() { RecordCount = recordsProcesses, MaxID = maxID };
        }

        /// <summary>
        /// Translates each record's PatientVisitID through patientVisitIDMapping, which
        /// ProcessExtractedPatientVisitsViaBulkInsert fills. That method must therefore have run
        /// first with the same dictionary, or every record here is reported and left out.
        /// </summary>
        private ExtractCreateModel ProcessExtractedMBSBilledRecordsViaBulkInsert(List<ExtractMBSBilledRecordModel> items, int practiceID, List<string> errors, Dictionary<int, int> patientVisitIDMapping)
        {
            var startTime = DateTime.Now;
            int recordsProcesses = 0;
            int maxID = 0;
            SqlConnection connection = null;
            try
            {
                var unmapped = new HashSet<ExtractMBSBilledRecordModel>();
                foreach (var item in items)
                {
                    // A record whose visit ID is missing from the mapping is left out of the
                    // import.
                    if (patientVisitIDMapping.ContainsKey(item.PatientVisitID))
                    {
                        var newID = patientVisitIDMapping[item.PatientVisitID];
                        // Only the visit ID is translated. No patient or staff mapping applies to
                        // these records.
                        item.PatientVisitID = newID;
                    }
                    else
                    {
                        unmapped.Add(item);
                        errors.Add(string.Format("ProcessExtractedMBSBilledRecordsViaBulkInsert - could not find a patient visit with id {0}", item.PatientVisitID));
                    }
                }
                // Removes the records whose visit had no mapping from the caller's list, so only
                // translated records reach the procedure.
                items.RemoveAll(unmapped.Contains);
                connection = new SqlConnection(Database.Connection.ConnectionString);
                connection.Open();

                var command = new SqlCommand("API.CreateMBSBilledRecords", connection);
                command.CommandType = CommandType.StoredProcedure;
                // Allows the procedure five minutes (300 seconds) before the call times out.
                command.CommandTimeout = (60 * 5);
                command.Parameters.Add(new SqlParameter("PracticeID", practiceID));
                command.Parameters.Add(new FullStreamingMBSBilledRecordRecord(items).GetSQLParameter());
                Console.WriteLine("{0} -- Calling proc to read and import the data...", DateTime.Now);
                command.ExecuteNonQuery();

                var dateTimeDifference = DateTime.Now - startTime;
                // Records the duration under ExtractionTable.MBSRecords, using only the number of
                // records sent.
                CreatePracticeExtractionTiming(practiceID, ExtractionTable.MBSRecords, items.Count, dateTimeDifference);

                // MaxID spans both the records sent and those left out, so a left-out record can
                // supply the highest ID.
                maxID = items.Concat(unmapped).Max(x => x.ID);
                recordsProcesses = items.Count;
            }


            catch (Exception ex)
            {
                errors.Add("ProcessExtractedMBSBilledRecordsViaBulkInsert: Error occurred - " + ex.Message);
            }
            finally
            {
                connection?.Close();
            }

            return new ExtractCreateModel() { RecordCount = recordsProcesses, MaxID = maxID };
        }

        /// <summary>
        /// Handles medications the same way as immunisations, with both patient and staff mappings
        /// required, and sends the result to API.CreateMedications.
        /// </summary>
        private ExtractCreateModel ProcessExtractedMedicationsViaBulkInsert(List<ExtractMedicationModel> items, int practiceID, List<string> errors, Dictionary<int, int> patientIDMapping, Dictionary<int, int> staffIDMapping)
        {
            var startTime = DateTime.Now;
            int recordsProcesses = 0;
            int maxID = 0;
            SqlConnection connection = null;
            try
            {
                var unmapped = new HashSet<ExtractMedicationModel>();
                foreach (var item in items)
                {
                    // Both lookups must succeed before either ID is changed on the record.
                    if (patientIDMapping.ContainsKey(item.PatientID) && staffIDMapping.ContainsKey(item.StaffID))
                    {
                        var newID = patientIDMapping[item.PatientID];
                        item.PatientID = newID;
                        var newStaffID = staffIDMapping[item.StaffID];
                        item.StaffID = newStaffID;
                    }
                    else
                    {
                        // Each missing mapping adds its own error line, but the record is left out
                        // once.
                        unmapped.Add(item);
                        if (!patientIDMapping.ContainsKey(item.PatientID))
                        {
                            errors.Add(string.Format("ProcessExtractedMedicationsViaBulkInsert - could not find a patient with id {0}", item.PatientID));
                        }
                        if (!staffIDMapping.ContainsKey(item.StaffID))
                        {
                            errors.Add(string.Format("ProcessExtractedMedicationsViaBulkInsert - could not find a staff member with id {0}", item.StaffID));
                        }
                    }
                }
                // Removes the unmapped records from the caller's list before the table parameter
                // is built.
                items.RemoveAll(unmapped.Contains);
                connection = new SqlConnection(Database.Connection.ConnectionString);
                connection.Open();

                var command = new SqlCommand("API.CreateMedications", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = (60 * 5);
                command.Parameters.Add(new SqlParameter("PracticeID", practiceID));
                command.Parameters.Add(new FullStreamingMedicationRecord(items).GetSQLParameter());
                Console.WriteLine("{0} -- Calling proc to read and import the data...", DateTime.Now);
                command.ExecuteNonQuery();

                var dateTimeDifference = DateTime.Now - startTime;
                // Records the duration under ExtractionTable.Medications, using only the number of
                // records sent.
                CreatePracticeExtractionTiming(practiceID, ExtractionTable.Medications, items.Count, dateTimeDifference);

                // Max is taken over the records sent and those left out, and it throws only when
                // the input list was empty.
                maxID = items.Concat(unmapped).Max(x => x.ID);
                recordsProcesses = items.Count;
            }


            catch (Exception ex)
            {
                errors.Add("ProcessExtractedMedicationsViaBulkInsert: Error occurred - " + ex.Message);
            }
            finally
            {
                connection?.Close();
            }

            return new ExtractCreateModel() { RecordCount = recordsProcesses, MaxID = maxID };
        }
        /// <summary>
        /// Handles observations the same way as medications, with both patient and staff mappings
        /// required, and sends the result to API.CreateObservations.
        /// </summary>
        private ExtractCreateModel ProcessExtractedObservationsViaBulkInsert(List<ExtractObservationModel> items, int practiceID, List<string> errors, Dictionary<int, int> patientIDMapping, Dictionary<int, int> staffIDMapping)
        {
            var startTime = DateTime.Now;
            int recordsProcesses = 0;
            int maxID = 0;
            SqlConnection connection = null;
            try
            {
                var unmapped = new HashSet<ExtractObservationModel>();
                foreach (var item in items)
                {
                    // Both lookups must succeed before either ID is changed on the record.
                    if (patientIDMapping.ContainsKey(item.PatientID) && staffIDMapping.ContainsKey(item.StaffID))
                    {
                        var newID = patientIDMapping[item.PatientID];
                        item.PatientID = newID;
                        var newStaffID = staffIDMapping[item.StaffID];
                        item.StaffID = newStaffID;
                    }
                    else
                    {
                        unmapped.Add(item);
                        if (!patientIDMapping.ContainsKey(item.PatientID))
                        {
                            errors.Add(string.Format("ProcessExtractedObservationsViaBulkInsert - could not find a patient with id {0}", item.PatientID));
                        }
                        if (!staffIDMapping.ContainsKey(item.StaffID))
                        {
                            errors.Add(string.Format("ProcessExtractedObservationsViaBulkInsert - could not find a staff member with id {0}", item.StaffID));
                        }
                    }
                }
                // Removes the unmapped records from the caller's list before the table parameter
                // is built.
                items.RemoveAll(unmapped.Contains);
                connection = new SqlConnection(Database.Connection.ConnectionString);
                connection.Open();

                var command = new SqlCommand("API.CreateObservations", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = (60 * 5);
                command.Parameters.Add(new SqlParameter("PracticeID", practiceID));
                command.Parameters.Add(new FullStreamingObservationRecord(items).GetSQLParameter());
                Console.WriteLine("{0} -- Calling proc to read and import the data...", DateTime.Now);
                command.ExecuteNonQuery();

                var dateTimeDifference = DateTime.Now - startTime;
                // Records the duration under ExtractionTable.Observations, using only the number
                // of records sent.
                CreatePracticeExtractionTiming(practiceID, ExtractionTable.Observations, items.Count, dateTimeDifference);

                // MaxID spans both the records sent and those left out, so it is the highest
                // extracted ID in the whole batch.
                maxID = items.Concat(unmapped).Max(x => x.ID);
                recordsProcesses = items.Count;
            }


            catch (Exception ex)
            {
                errors.Add("ProcessExtractedObservationsViaBulkInsert: Error occurred - " + ex.Message);
            }
            finally
            {
                connection?.Close();
            }

            return new ExtractCreateModel() { RecordCount = recordsProcesses, MaxID = maxID };
        }

        /// <summary>
        /// Imports visits and then fills patientVisitIDMapping from the procedure's result. The MBS
        /// billed record import depends on that mapping. staffIDMapping and patientIDMapping are
        /// only read here, while patientVisitIDMapping is written.
        /// </summary>
        private ExtractCreateModel ProcessExtractedPatientVisitsViaBulkInsert(List<ExtractPatientVisitModel> items, int practiceID, List<string> errors, Dictionary<int, int> patientIDMapping, Dictionary<int, int> staffIDMapping, Dictionary<int, int> patientVisitIDMapping)
        {
            var startTime = DateTime.Now;
            int recordsProcesses = 0;
            int maxID = 0;
            SqlConnection connection = null;
            try
            {
                var unmapped = new HashSet<ExtractPatientVisitModel>();
                foreach (var item in items)
                {
                    // Both the patient mapping and the staff mapping are needed. The visit's own
                    // ID is not translated here, because the procedure reports its new ID.
                    if (patientIDMapping.ContainsKey(item.PatientID) && staffIDMapping.ContainsKey(item.StaffID))
                    {
                        var originalID = item.ID;
                        var newID = patientIDMapping[item.PatientID];
                        item.PatientID = newID;
                        var newStaffID = staffIDMapping[item.StaffID];
                        item.StaffID = newStaffID;
                    }
                    else
                    {
                        // A record missing both mappings reports two errors but is counted once in
                        // the set.
                        unmapped.Add(item);
                        if (!patientIDMapping.ContainsKey(item.PatientID))
                        {
                            errors.Add(string.Format("ProcessExtractedPatientVisitsViaBulkInsert - could not find a patient with id {0}", item.PatientID));
                        }
                        if (!staffIDMapping.ContainsKey(item.StaffID))
                        {
                            errors.Add(string.Format("ProcessExtractedPatientVisitsViaBulkInsert - could not find a staff member with id {0}", item.StaffID));
                        }
                    }
                }
                // The unmapped records are removed from the caller's list. That list is also the
                // one handed to the web job task below.
                items.RemoveAll(unmapped.Contains);
                connection = new SqlConnection(Database.Connection.ConnectionString);
                connection.Open();
                var command = new SqlCommand("API.CreatePatientVisits", connection);
                command.CommandType = CommandType.StoredProcedure;
                // Allows the procedure five minutes (300 seconds) before the call times out.
                command.CommandTimeout = (60 * 5);
                command.Parameters.Add(new SqlParameter("PracticeID", practiceID));
                command.Parameters.Add(new FullStreamingPatientVisitRecord(items).GetSQLParameter());
                // Read the newly created data back and process it
                Console.WriteLine("{0} -- Calling proc to read and import the data...", DateTime.Now);
                // The columns are declared before loading so each row can be read by these two
                // names. Each row pairs an extracted visit ID with the ID the procedure created
                // for it.
                var newPatientVisitData = new DataTable();
                newPatientVisitData.Columns.Add(new DataColumn("OriginalPatientVisitID", typeof(int)));
                newPatientVisitData.Columns.Add(new DataColumn("NewPatientVisitID", typeof(int)));
                // ExecuteReader runs the procedure. Load then reads every row of its result set
                // before the mapping loop starts.
                newPatientVisitData.Load(command.ExecuteReader());
                //Forcibly create the full mapping
                foreach (DataRow row in newPatientVisitData.Rows)
                {
                    // Each value is parsed from its string form. A null value fails to parse and
                    // throws into the catch, and any pairs added before that row stay in the
                    // dictionary.
                    var originalPatientVisitID = int.Parse(row["OriginalPatientVisitID"].ToString());
                    var newPatientVisitID = int.Parse(row["NewPatientVisitID"].ToString());
                    // An original ID that is already mapped keeps its existing entry. For example,
                    // if 15 already maps to 880, a returned pair 15 to 901 is ignored.
                    if (!patientVisitIDMapping.ContainsKey(originalPatientVisitID))
                    {
                        patientVisitIDMapping.Add(originalPatientVisitID, newPatientVisitID);
                    }
                }
                // Queues the per-patient web job messages on a separate task, and the method
                // returns without waiting for it. The task reads the same list, whose PatientIDs
                // are already translated.
                var task = new Task(() =>
                {
                    CreatePatientVisitWebJobMessages(items);
                });
                task.Start();

                // For example, visits 100 and 104 sent with 107 left out give RecordCount 2 and
                // MaxID 107.
                maxID = items.Concat(unmapped).Max(x => x.ID);
                recordsProcesses = items.Count;

                var dateTimeDifference = DateTime.Now - startTime;
                // The timing is logged after the read-back and the task start, so the recorded
                // duration includes building the mapping.
                CreatePracticeExtractionTiming(practiceID, ExtractionTable.PatientVisits, items.Count, dateTimeDifference);


            }
            catch (Exception ex)
            {
                errors.Add("ProcessExtractedPatientVisitsViaBulkInsert: Error occurred - " + ex.Message);
            }
            finally
            {
                connection?.Close();
            }
            return new ExtractCreateModel() { RecordCount = recordsProcesses, MaxID = maxID };
        }

        /// <summary>
        /// Sends one UpdatePatientFromPatientVisit request for each distinct PatientID, in
        /// first-seen order. When called from the visit import, those IDs are the already
        /// translated ones.
        /// </summary>
        private void CreatePatientVisitWebJobMessages(List<ExtractPatientVisitModel> items)
        {
            var foundPatientIDs = new List<int>();
            foreach (ExtractPatientVisitModel patientVisit in items)
            {
                try
                {
                    // A patient is added to the list only after its send succeeds. After a failed
                    // send, a later visit for the same patient tries again.
                    if (foundPatientIDs.Contains(patientVisit.PatientID) == false)
                    {
                        SendWebJobRequest(string.Format("UpdatePatientFromPatientVisit {0}", patientVisit.PatientID));
                        foundPatientIDs.Add(patientVisit.PatientID);
                    }
                }
                catch (Exception ex)
                {
                    // An exception affects only the current visit. The loop continues, and nothing
                    // is rethrown or added to an error list.
                    var innerExceptionMessage = ex.InnerException == null ? string.Empty : ex.InnerException.Message;
                }
            }
        }

        /// <summary>
        /// Translates PathologyRequestID through pathologyRequestIDMapping, which
        /// ProcessExtractedPathologyRequestsViaBulkInsert fills. Requests must be imported first
        /// with the same dictionary, or every result here is left out.
        /// </summary>
        private ExtractCreateModel ProcessExtractedPathologyResultRecordsViaBulkInsert(List<ExtractPathologyResultModel> items, int practiceID, List<string> errors, Dictionary<int, int> pathologyRequestIDMapping)
        {
            var startTime = DateTime.Now;
            int recordsProcesses = 0;
            int maxID = 0;
            SqlConnection connection = null;
            try
            {
                var unmapped = new HashSet<ExtractPathologyResultModel>();
                foreach (var item in items)
                {
                    if (pathologyRequestIDMapping.ContainsKey(item.PathologyRequestID))
                    {
                        var newID = pathologyRequestIDMapping[item.PathologyRequestID];
                        // Only the request ID is translated. These records carry no patient or
                        // staff mapping here.
                        item.PathologyRequestID = newID;
                    }
                    else
                    {
                        unmapped.Add(item);
                        errors.Add(string.Format("ProcessExtractedPathologyResultRecords - could not find a pathology request record with id {0}", item.PathologyRequestID));
                    }
                }
                // Removes the results whose request had no mapping from the caller's list, so only
                // translated results reach the procedure.
                items.RemoveAll(unmapped.Contains);
                connection = new SqlConnection(Database.Connection.ConnectionString);
                connection.Open();

                var command = new SqlCommand("API.CreatePathologyResults", connection);
                command.CommandType = CommandType.StoredProcedure;
                // Allows the procedure five minutes (300 seconds) before the call times out.
                command.CommandTimeout = (60 * 5);
                command.Parameters.Add(new SqlParameter("PracticeID", practiceID));
                command.Parameters.Add(new FullStreamingPathologyResultRecord(items).GetSQLParameter());
                Console.WriteLine("{0} -- Calling proc to read and import the data...", DateTime.Now);
                command.ExecuteNonQuery();

                var dateTimeDifference = DateTime.Now - startTime;
                // Records the duration under ExtractionTable.PathologyResults, using only the
                // number of results sent.
                CreatePracticeExtractionTiming(practiceID, ExtractionTable.PathologyResults, items.Count, dateTimeDifference);

                // MaxID spans both the results sent and those left out, so it is the highest
                // extracted ID in the batch.
                maxID = items.Concat(unmapped).Max(x => x.ID);
                recordsProcesses = items.Count;
            }


            catch (Exception ex)
            {
                errors.Add("ProcessExtractedPathologyResultRecordsViaBulkInsert: Error occurred - " + ex.Message);
            }
            finally
            {
                connection?.Close();
            }

            return new ExtractCreateModel() { RecordCount = recordsProcesses, MaxID = maxID };
        }
        /// <summary>
        /// Needs only a patient mapping for each lifestyle record. Mapped records are sent to
        /// API.CreatePatientLifestyles, and the rest are reported and left out.
        /// </summary>
        private ExtractCreateModel ProcessExtractedPatientLifeStylesViaBulkInsert(List<ExtractPatientLifestyleModel> items, int practiceID, List<string> errors, Dictionary<int, int> patientIDMapping)
        {
            var startTime = DateTime.Now;
            int recordsProcesses = 0;
            int maxID = 0;
            SqlConnection connection = null;
            try
            {
                var unmapped = new HashSet<ExtractPatientLifestyleModel>();
                foreach (var item in items)
                {
                    if (patientIDMapping.ContainsKey(item.PatientID))
                    {
                        var newID = patientIDMapping[item.PatientID];
                        item.PatientID = newID;
                    }
                    else if (!patientIDMapping.ContainsKey(item.PatientID))
                    {
                        unmapped.Add(item);
                        errors.Add(string.Format("ProcessExtractedPatientLifeStylesViaBulkInsert - could not find a patient with id {0}", item.PatientID));
                    }
                }
                // Removes the records whose patient had no mapping from the caller's list before
                // the table parameter is built.
                items.RemoveAll(unmapped.Contains);
                connection = new SqlConnection(Database.Connection.ConnectionString);
                connection.Open();

                var command = new SqlCommand("API.CreatePatientLifestyles", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = (60 * 5);
                command.Parameters.Add(new SqlParameter("PracticeID", practiceID));
                command.Parameters.Add(new FullStreamingPatientLifestyleRecord(items).GetSQLParameter());
                Console.WriteLine("{0} -- Calling proc to read and import the data...", DateTime.Now);
                command.ExecuteNonQuery();

                var dateTimeDifference = DateTime.Now - startTime;
                // Records the duration under ExtractionTable.PatientLifestyles, using only the
                // number of records sent.
                CreatePracticeExtractionTiming(practiceID, ExtractionTable.PatientLifestyles, items.Count, dateTimeDifference);

                // Max is taken over the records sent and those left out, and it throws only when
                // the input list was empty.
                maxID = items.Concat(unmapped).Max(x => x.ID);
                recordsProcesses = items.Count;
            }


            catch (Exception ex)
            {
                errors.Add("ProcessExtractedPatientLifeStylesViaBulkInsert: Error occurred - " + ex.Message);
            }
            finally
            {
                connection?.Close();
            }

            return new ExtractCreateModel() { RecordCount = recordsProcesses, MaxID = maxID };
        }

        /// <summary>
        /// Imports pathology requests and then adds old-to-new request ID pairs to
        /// pathologyRequestIDMapping. The pathology result import depends on that mapping. Patient
        /// and staff mappings are required on every request, as with visits.
        /// </summary>
        private ExtractCreateModel ProcessExtractedPathologyRequestsViaBulkInsert(List<ExtractPathologyRequestModel> items, int practiceID, List<string> errors, Dictionary<int, int> patientIDMapping, Dictionary<int, int> pathologyRequestIDMapping, Dictionary<int, int> staffIDMapping)
        {
            var startTime = DateTime.Now;
            int recordsProcesses = 0;
            int maxID = 0;
            SqlConnection connection = null;
            try
            {
                var unmapped = new HashSet<ExtractPathologyRequestModel>();
                foreach (var item in items)
                {
                    // Both lookups must succeed before either ID is changed on the request.
                    if (patientIDMapping.ContainsKey(item.PatientID) && staffIDMapping.ContainsKey(item.StaffID))
                    {
                        var newID = patientIDMapping[item.PatientID];
                        item.PatientID = newID;
                        var newStaffID = staffIDMapping[item.StaffID];
                        item.StaffID = newStaffID;
                    }
                    else
                    {
                        unmapped.Add(item);
                        if (!patientIDMapping.ContainsKey(item.PatientID))
                        {
                            errors.Add(string.Format("ProcessExtractedPathologyRequestsViaBulkInsert - could not find a patient with id {0}", item.PatientID));
                        }
                        if (!staffIDMapping.ContainsKey(item.StaffID))
                        {
                            errors.Add(string.Format("ProcessExtractedPathologyRequestsViaBulkInsert - could not find a staff member with id {0}", item.StaffID));
                        }
                    }
                }
                // Removes the unmapped requests from the caller's list before the table parameter
                // is built.
                items.RemoveAll(unmapped.Contains);
                connection = new SqlConnection(Database.Connection.ConnectionString);
                connection.Open();

                var command = new SqlCommand("API.CreatePathologyRequests", connection);
                command.CommandType = CommandType.StoredProcedure;
                // Allows the procedure five minutes (300 seconds) before the call times out.
                command.CommandTimeout = (60 * 5);
                command.Parameters.Add(new SqlParameter("PracticeID", practiceID));
                command.Parameters.Add(new FullStreamingPathologyRequestRecord(items).GetSQLParameter());
                // Read the newly created data back and process it
                Console.WriteLine("{0} -- Calling proc to read and import the data...", DateTime.Now);
                // The columns are declared before loading so the mapping loop can read each row by
                // these two names.
                var newPathologyRequestData = new DataTable();
                newPathologyRequestData.Columns.Add(new DataColumn("OriginalPathologyRequestID", typeof(int)));
                newPathologyRequestData.Columns.Add(new DataColumn("NewPathologyRequestID", typeof(int)));
                // ExecuteReader runs the procedure. Load reads every returned pair before any of
                // them is added to the mapping.
                newPathologyRequestData.Load(command.ExecuteReader());
                //Forcibly create the full mapping
                foreach (DataRow row in newPathologyRequestData.Rows)
                {
                    // A value that fails to parse throws into the catch. Pairs added from earlier
                    // rows remain in the dictionary.
                    var originalID = int.Parse(row["OriginalPathologyRequestID"].ToString());
                    var newID = int.Parse(row["NewPathologyRequestID"].ToString());
                    // An original request ID that is already mapped keeps its first new ID, so
                    // later duplicates in the result are ignored.
                    if (!pathologyRequestIDMapping.ContainsKey(originalID))
                    {
                        pathologyRequestIDMapping.Add(originalID, newID);
                    }
                }

                // MaxID is the highest extracted request ID, including requests left out, and not
                // an ID the database created.
                maxID = items.Concat(unmapped).Max(x => x.ID);
                recordsProcesses = items.Count;

                var dateTimeDifference = DateTime.Now - startTime;
                // The duration is logged under ExtractionTable.Pathologies and includes reading
                // back the ID pairs.
                CreatePracticeExtractionTiming(practiceID, ExtractionTable.Pathologies, items.Count, dateTimeDifference);

            }
            catch (Exception ex)
            {
                errors.Add("ProcessExtractedPathologyRequestsViaBulkInsert: Error occurred - " + ex.Message);
            }
            finally
            {
                connection?.Close();
            }

            return new ExtractCreateModel() { RecordCount = recordsProcesses, MaxID = maxID };
        }
    }
}
