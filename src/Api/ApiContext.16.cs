/*
 * Sends a practice's extract settings and imported extract data through stored procedures in the
 * API and PS schemas. It uses either the context's Database or, for bulk imports, its own
 * SqlConnection with a parameter built from the item list. Initial extract details combine the
 * practice's extract values, the opted-out and inactive patient lists, and a payload of per-table
 * maximum IDs. Patient and staff imports fill the original-to-new ID dictionaries that the later
 * per-table imports use to rewrite PatientID and StaffID. Import failures are added to a shared
 * errors list instead of being thrown, and each import reports how many rows it sent.
 */
using LanraTec.Data.Api.Entities;
using LanraTec.Data.PracticeSoftware;
using LanraTec.Models;
using LanraTec.Models.Api;
using LanraTec.Models.Enumerations;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;

namespace LanraTec.Data.Api
{
    public sealed partial class ApiContext : BaseDbContext
    {
        #region Public
        #region Stopped extracts

        /// <summary>
        /// Returns the first row the procedure yields, or null when it yields none. Any failure
        /// inside the try, including one from parameter validation, is rethrown as a plain
        /// Exception. Its message carries the procedure name and the original message, and the
        /// original exception is not attached as the inner exception.
        /// </summary>
        public PracticeStoppedStatusModel GetPracticeStoppedStatus(int practiceID)
        {
            string sprocCall = "[API].[GetPracticeStoppedStatus]";

            try
            {
                BaseDbContext.ValidateParameter(practiceID, "practiceID", "PracticeID");
                PracticeStoppedStatusModel result = Database.SqlQuery<PracticeStoppedStatusModel>(
                    "EXEC " + sprocCall + " @PracticeID",
                    new SqlParameter("PracticeID", practiceID)
                    ).FirstOrDefault();

                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("GetPracticeStoppedStatusDetail: Error executing " + sprocCall + ". Error was " + ex.Message);
            }
        }

        /// <summary>
        /// Passes the model's PracticeID and Stopped values to the update procedure and returns
        /// nothing. A null model fails at the first property read inside the try, so it surfaces as
        /// the wrapped Exception rather than as a NullReferenceException.
        /// </summary>
        public void UpdatePracticeStoppedStatus(PracticeStoppedRequestDetailModel model)
        {
            string sprocCall = "[API].[UpdatePracticeStoppedStatus]";

            try
            {
                Database.ExecuteSqlCommand(
                    "EXEC " + sprocCall + " @PracticeID, @Stopped",
                    new SqlParameter("PracticeID", model.PracticeID),
                    new SqlParameter("Stopped", model.Stopped)
                    );
            }
            catch (Exception ex)
            {
                throw new Exception("UpdatePracticeExtractDetails: Error executing " + sprocCall + ". Error was " + ex.Message);
            }
        }

        #endregion

        #region Initial extract

        /// <summary>
        /// Builds the payload for a practice's first extract. GetPracticeExtractValues runs first,
        /// so an unknown practice (for which it returns null) stops the call before the patient
        /// lists and the maximum-ID lookups run. Polling, record-count and quiet-hour settings are
        /// copied from the extract values unchanged. The two patient lists are empty lists, not
        /// null, when their procedures return no rows.
        /// </summary>
        public ExtractInitialDetailModel GetPracticeInitialExtractDetails(int practiceID)
        {
            var extractDetails = GetPracticeExtractValues(practiceID);
            if (extractDetails == null)
            {
                throw new Exception("GetPracticeInitialExtractDetails: Practice not found");
            }

            var optedOutPatients = GetPracticeOptedOutPatients(practiceID);
            var inactivePatients = GetPracticeInactiveLinkedPatients(practiceID);

            ExtractPayloadModel maxIDsPayload = GetPracticeMaximumIDs(practiceID);

            int extractRecordCount = extractDetails.ExtractRecordCount;

            return new ExtractInitialDetailModel()
            {
                ExtractPollingPeriod = extractDetails.ExtractPollingPeriod,
                ExtractRecordCount = extractRecordCount,
                FirstRunExtractPollingPeriod = extractDetails.FirstRunExtractPollingPeriod,
                FirstRunExtractRecordCount = extractDetails.FirstRunExtractRecordCount,
                ExtractQuietStartHour = extractDetails.ExtractQuietStartHour,
                ExtractQuietEndHour = extractDetails.ExtractQuietEndHour,
                OptedOutPatients = optedOutPatients,
                InactivePatients = inactivePatients,
                ExtractPayloadModel = maxIDsPayload
            };
        }

        /// <summary>
        /// Asks the procedure whether the initial extract has finished, using an Int output
        /// parameter that is read only after ExecuteSqlCommand returns. Errors here are not caught,
        /// so they reach the caller unwrapped.
        /// </summary>
        public void CheckIfinitialExtractHasCompleted(int practiceID)
        {
            BaseDbContext.ValidateParameter(practiceID, "practiceID", "PracticeID");
            var returnValueParam = new SqlParameter("@ReturnValue", SqlDbType.Int);
            returnValueParam.Direction = ParameterDirection.Output;

            Database.ExecuteSqlCommand(
                    "EXEC [API].[CheckIfinitialExtractHasCompleted] @PracticeID, @ReturnValue OUT",
                    new SqlParameter("PracticeID", practiceID), returnValueParam);

            // The boxed output value is turned into text and parsed. Only a result of exactly 1
            // queues the follow-up request, and any other value makes the method return without
            // doing anything.
            bool requeueToExtractSchemaWebJob = (int.Parse(returnValueParam.Value.ToString()) == 1);

            if (requeueToExtractSchemaWebJob)
            {
                // For practice 42 the request text is "ProcessPostInitialExtractTasks 42". The
                // practice ID follows the command word after a single space.
                SendWebJobRequest(string.Format("ProcessPostInitialExtractTasks {0}", practiceID));
            }
        }

        #endregion

        #region Message notification handling

        /// <summary>
        /// Uses First rather than FirstOrDefault. A practice for which the procedure returns no row
        /// therefore throws InvalidOperationException instead of yielding null, and nothing here
        /// wraps that error.
        /// </summary>
        public MessageHandlingDetailModel GetMessageHandlingDetails(int practiceID)
        {
            BaseDbContext.ValidateParameter(practiceID, "practiceID", "PracticeID");
            MessageHandlingDetailModel result = Database.SqlQuery<MessageHandlingDetailModel>(
                "EXEC [API].[GetPracticeMessageHandlingDetails] @PracticeID",
                new SqlParameter("PracticeID", practiceID)
                ).First();

            return result;
        }

        /// <summary>
        /// Reads the PS procedure's rows as detail records and converts the whole list with
        /// AutoMapper's static Mapper. Map throws unless a map between the two element types has
        /// been configured. A practice with no matching rows gets an empty list back.
        /// </summary>
        public List<MedicationSafetyIssuesNotificationMessageModel> GetMedicationSafetyIssuesNotificationMessages(int practiceID)
        {
            BaseDbContext.ValidateParameter(practiceID, "practiceID", "PracticeID");
            List<MedicationSafetyNotificationMessageDetail> results = Database.SqlQuery<MedicationSafetyNotificationMessageDetail>(
                "EXEC [PS].[GetPatientsWithMedicationSafetyIssues] @PracticeID",
                new SqlParameter("PracticeID", practiceID)
                ).ToList();

            return global::AutoMapper.Mapper.Map<List<MedicationSafetyIssuesNotificationMessageModel>>(results);
        }

        /// <summary>
        /// Runs the update procedure once per id, in list order, as a separate command each time.
        /// If one call throws, the exception propagates: ids before it stay updated and later ids
        /// are never sent. An empty list sends no commands, and a duplicate id is sent again.
        /// </summary>
        public void UpdateMedicationSafetyIssuesNotificationMessages(List<int> ids)
        {
            foreach (int id in ids)
            {
                Database.ExecuteSqlCommand(
                    "EXEC PS.UpdatePatientsWithMedicationSafetyIssueRecord @ID",
                    new SqlParameter("ID", id)
                    );
            }
        }

        #endregion
        #endregion
        #region Private
        #region GetCollections

        /// <summary>
        /// Returns the practice's extract settings row, or null when the procedure returns none.
        /// GetPracticeInitialExtractDetails relies on that null to detect an unknown practice.
        /// Failures are rethrown with the procedure name in the message.
        /// </summary>
        private PracticeExtractValues GetPracticeExtractValues(int practiceID)
        {
            string sprocCall = "[API].[GetPracticeExtractDetails]";

            try
            {
                BaseDbContext.ValidateParameter(practiceID, "practiceID", "PracticeID");
                PracticeExtractValues result = Database.SqlQuery<PracticeExtractValues>(
                    "EXEC " + sprocCall + " @PracticeID",
                    new SqlParameter("PracticeID", practiceID)
                    ).FirstOrDefault();

                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("GetPracticeExtractValues: Error executing " + sprocCall + ". Error was " + ex.Message);
            }
        }

        /// <summary>
        /// Reads one string column per returned row. An empty result gives an empty list, not null,
        /// and failures are rethrown with the procedure name in the message.
        /// </summary>
        private List<string> GetPracticeOptedOutPatients(int practiceID)
        {
            string sprocCall = "[API].[GetPracticeOptedOutPatients]";

            try
            {
                BaseDbContext.ValidateParameter(practiceID, "practiceID", "PracticeID");
                List<string> result = Database.SqlQuery<string>(
                    "EXEC " + sprocCall + " @PracticeID",
                    new SqlParameter("PracticeID", practiceID)
                    ).ToList();

                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("GetPracticeOptedOutPatients: Error executing " + sprocCall + ". Error was " + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same pattern as GetPracticeOptedOutPatients, but against the inactive linked
        /// patients procedure. Its list becomes InactivePatients in the initial extract details.
        /// </summary>
        private List<string> GetPracticeInactiveLinkedPatients(int practiceID)
        {
            string sprocCall = "[API].[GetPracticeInactiveLinkedPatients]";

            try
            {
                BaseDbContext.ValidateParameter(practiceID, "practiceID", "PracticeID");
                List<string> result = Database.SqlQuery<string>(
                    "EXEC " + sprocCall + " @PracticeID",
                    new SqlParameter("PracticeID", practiceID)
                    ).ToList();

                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("GetPracticeInactiveLinkedPatients: Error executing " + sprocCall + ". Error was " + ex.Message);
            }
        }

        /// <summary>
        /// Fills one Last...ID property per extraction table by calling
        /// GetMaximumIDForTableByPractice once per table, in sequence, nineteen calls in all.
        /// Nothing here catches errors, so an exception from any call propagates and no partly
        /// filled model is returned.
        /// </summary>
        private ExtractPayloadModel GetPracticeMaximumIDs(int practiceID)
        {
            ExtractPayloadModel model = new ExtractPayloadModel();
            model.LastStaffID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.Staff);
            model.LastAllergicReactionRecordID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.AllergicReaction);
            model.LastAppointmentDateID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.AppointmentDate);
            model.LastClinicalHistoryID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.ClinicalHistory);
            model.LastConsultationID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.Consultation);
            model.LastDocumentID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.Document);
            model.LastImmunisationID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.Immunisation);
            model.LastPatientVisitID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.PatientVisit);
            model.LastMBSBilledRecordID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.MBSBilledRecord);
            model.LastMedicationID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.Medication);
            model.LastObservationID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.Observation);
            model.LastPathologyRequestID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.PathologyRequest);
            model.LastPathologyResultID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.PathologyResult);
            model.LastPatientLifestyleID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.PatientLifestyle);
            model.LastPregnancyID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.Pregnancy);
            model.LastPrescriptionID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.Prescription);
            model.LastVisitReasonID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.VisitReason);
            model.LastPapSmearID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.PapSmear);
            model.LastBirthID = GetMaximumIDForTableByPractice(practiceID, ExtractionTable.Birth);

            return model;
        }

        #endregion

        #region ProcessMultipleCollections

        #region Down with SPROC processes via bulk insert
        /// <summary>
        /// Imports a practice's patients in one procedure call and records, for each source patient
        /// ID, the ID the database assigned. patientIDMapping is filled here so the dependent
        /// imports can translate IDs afterwards, which means this import must run before them.
        /// Returns items.Count on success. On any failure it returns 0 and adds the message to
        /// errors.
        /// </summary>
        private int ProcessExtractedPatientsViaBulkInsert(List<ExtractPatientModel> items, int practiceID, List<string> errors, Dictionary<int, int> patientIDMapping)
        {
            const int sprocTimeout = 300;
            DateTime start = DateTime.Now;
            int results = 0;
            // Declared outside the try so that finally can close it even when opening or executing
            // fails.
            SqlConnection cnn = null;

            try
            {
                // A new connection is built from the context's connection string, so this command
                // does not share the context's connection. The 300-second timeout applies only to
                // this command.
                cnn = new SqlConnection(Database.Connection.ConnectionString);
                cnn.Open();
                SqlCommand cmd = new SqlCommand("API.CreatePatients", cnn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = sprocTimeout;
                cmd.Parameters.Add(new SqlParameter("PracticeID", practiceID));
                cmd.Parameters.Add(new FullStreamingPatientRecord(items).GetSQLParameter());

                Console.WriteLine($"{DateTime.Now} -- Calling proc to read and import the data...");

                // Both int columns are declared up front. Load then fills them by matching column
                // names in the procedure's result set.
                DataTable dt = new DataTable();
                dt.Columns.Add("OriginalPatientID", typeof(int));
                dt.Columns.Add("NewPatientID", typeof(int));
                dt.Load(cmd.ExecuteReader());

                foreach (DataRow row in dt.Rows)
                {
                    // Each cell goes through ToString and int.Parse. A null cell fails to parse,
                    // and that failure lands in the catch.
                    int origPatientID = int.Parse(row["OriginalPatientID"].ToString());
                    int newPatientID = int.Parse(row["NewPatientID"].ToString());

                    // The first mapping read for a source ID is kept. For example, rows (17, 902)
                    // and then (17, 950) leave 17 mapped to 902.
                    if (!patientIDMapping.ContainsKey(origPatientID))
                    {
                        patientIDMapping.Add(origPatientID, newPatientID);
                    }
                }

                // Opt-out status is set once per item, with the item's EID and OptOut flag, after
                // the import has run. If any of these calls throws, control lands in the catch, so
                // results stays 0 and no timing is recorded.
                foreach (ExtractPatientModel item in items)
                {
                    SetPatientOptOutStatus(practiceID, item.EID, item.OptOut, true);
                }

                // The count is the number of items sent, not the number of rows the procedure
                // returned. The timing covers the connection, the import and the opt-out updates.
                results = items.Count;
                TimeSpan duration = DateTime.Now - start;
                CreatePracticeExtractionTiming(practiceID, ExtractionTable.Patient, items.Count, duration);
            }
            catch (Exception ex)
            {
                errors.Add("ProcessExtractedPatientsViaBulkInsert: Error occurred - " + ex.Message);
            }
            finally
            {
                cnn?.Close();
            }

            return results;
        }

        /// <summary>
        /// Imports staff the same way as patients, filling staffIDMapping from the OriginalStaffID
        /// and NewStaffID result columns and keeping the first mapping on duplicates. It also
        /// reports MaxID, the largest source ID among the items. On any failure the returned model
        /// has RecordCount and MaxID both 0, and the message is added to errors.
        /// </summary>
        private ExtractCreateModel ProcessExtractedStaffMembersViaBulkInsert(List<ExtractStaffModel> items, int practiceID, List<string> errors, Dictionary<int, int> staffIDMapping)
        {
            const int sprocTimeout = 300;
            DateTime start = DateTime.Now;
            int recordCount = 0;
            int maxID = 0;
            SqlConnection cnn = null;

            try
            {
                cnn = new SqlConnection(Database.Connection.ConnectionString);
                cnn.Open();
                SqlCommand cmd = new SqlCommand("API.CreateStaffMembers", cnn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = sprocTimeout;
                cmd.Parameters.Add(new SqlParameter("PracticeID", practiceID));
                cmd.Parameters.Add(new FullStreamingStaffRecord(items).GetSQLParameter());

                Console.WriteLine($"{DateTime.Now} -- Calling proc to read and import the data...");

                DataTable dt = new DataTable();
                dt.Columns.Add("OriginalStaffID", typeof(int));
                dt.Columns.Add("NewStaffID", typeof(int));
                dt.Load(cmd.ExecuteReader());

                foreach (DataRow row in dt.Rows)
                {
                    int origStaffID = int.Parse(row["OriginalStaffID"].ToString());
                    int newStaffID = int.Parse(row["NewStaffID"].ToString());

                    if (!staffIDMapping.ContainsKey(origStaffID))
                    {
                        staffIDMapping.Add(origStaffID, newStaffID);
                    }
                }

                // Max needs at least one item. With an empty list it throws after the import has
                // already run, so the catch reports the error and both values stay 0. For items
                // with IDs 3, 8 and 5, MaxID is 8 and RecordCount is 3.
                maxID = items.Max(x => x.ID);
                recordCount = items.Count;
                TimeSpan duration = DateTime.Now - start;
                CreatePracticeExtractionTiming(practiceID, ExtractionTable.Staff, items.Count, duration);
            }
            catch (Exception ex)
            {
                errors.Add("ProcessExtractedStaffMembersViaBulkInsert: Error occurred - " + ex.Message);
            }
            finally
            {
                cnn?.Close();
            }

            return new ExtractCreateModel()
            {
                RecordCount = recordCount,
                MaxID = maxID
            };
        }

        /// <summary>
        /// Imports allergic reactions after translating each item's PatientID and StaffID from
        /// source IDs to the IDs the patient and staff imports assigned. Items are changed in
        /// place, and unmapped items are removed from the caller's list. For example, with patient
        /// 17 mapped to 902 and staff 4 mapped to 55, an item (17, 4) is sent as (902, 55). An item
        /// with an unmapped patient 18 is dropped with one error.
        /// </summary>
        private ExtractCreateModel ProcessExtractedAllergicReactionsViaBulkInsert(List<ExtractAllergicReactionModel> items, int practiceID, List<string> errors, Dictionary<int, int> patientIDMapping, Dictionary<int, int> staffIDMapping)
        {
            const int sprocTimeout = 300;
            DateTime start = DateTime.Now;
            int recordCount = 0;
            int maxID = 0;
            SqlConnection cnn = null;
            // This lookup sits before the try. A practice absent from Practices, or present more
            // than once, makes Single throw out of this method instead of adding to errors.
            string packageName = Practices.Single(x => x.PracticeID == practiceID).PackageName;

            try
            {
                // Unmapped items are collected in a set and removed after the loop, because
                // removing from items while enumerating it would throw.
                var unmapped = new HashSet<ExtractAllergicReactionModel>();
                foreach (ExtractAllergicReactionModel item in items)
                {
                    // Both IDs are replaced only when both mappings exist. An item missing either
                    // one is taken out of items below, so it is not imported; the gap is recorded
                    // in errors.
                    if (patientIDMapping.ContainsKey(item.PatientID) && staffIDMapping.ContainsKey(item.StaffID))
                    {
                        int patientID = patientIDMapping[item.PatientID];
                        item.PatientID = patientID;
                        int staffID = staffIDMapping[item.StaffID];
                        item.StaffID = staffID;
                    }
                    else
                    {
                        unmapped.Add(item);
                        // An item with both IDs missing adds two errors.
                        if (!patientIDMapping.ContainsKey(item.PatientID))
                        {
                            errors.Add(string.Format("ProcessExtractedAllergicReactionsViaBulkInsert - could not find a patient with id {0}", item.PatientID));
                        }
                        if (!staffIDMapping.ContainsKey(item.StaffID))
                        {
                            errors.Add(string.Format("ProcessExtractedAllergicReactionsViaBulkInsert - could not find a staff member with id {0}", item.StaffID));
                        }
                    }
                }
                items.RemoveAll(unmapped.Contains);

                cnn = new SqlConnection(Database.Connection.ConnectionString);
                cnn.Open();
                SqlCommand cmd = new SqlCommand("API.CreateAllergicReactions", cnn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = sprocTimeout;

                cmd.Parameters.Add(new SqlParameter("PracticeID", practiceID));
                // The parameter is built from the filtered list, so only mapped items reach the
                // procedure.
                cmd.Parameters.Add(new FullStreamingAllergicReactionRecord(items).GetSQLParameter());

                Console.WriteLine($"{DateTime.Now} -- Calling proc to read and import the data...");

                // Unlike the patient and staff procedures, this call reads nothing back, so no ID
                // mapping comes from it.
                cmd.ExecuteNonQuery();

                TimeSpan duration = DateTime.Now - start;
                CreatePracticeExtractionTiming(practiceID, ExtractionTable.AllergicReaction, items.Count, duration);

                // The comparison is an exact, case-sensitive match on the lowercase text. Any
                // other package name skips the follow-up messages.
                if (packageName == "medical director")
                {
                    // The task is started but not awaited, so this method can return while
                    // requests are still being sent. It reads items, which by now hold the newly
                    // assigned patient IDs.
                    var task = new Task(() => { CreateAllergicReactionWebJobMessages(items); });
                    task.Start();
                }

                // Concat adds the dropped items back, so MaxID covers every item received. For
                // example, with IDs 10 and 11 sent and 12 dropped, MaxID is 12 and RecordCount is
                // 2. When every item is dropped, the procedure still runs with none, RecordCount
                // is 0, and MaxID comes from the dropped items.
                maxID = items.Concat(unmapped).Max(x => x.ID);
                recordCount = items.Count;
            }
            catch (Exception ex)
            {
                errors.Add("ProcessExtractedAllergicReactionsViaBulkInsert: Error occurred - " + ex.Message);
            }
            finally
            {
                cnn?.Close();
            }

            return new ExtractCreateModel()
            {
                RecordCount = recordCount,
                MaxID = maxID
            };
        }

        /// <summary>
        /// Sends one UpdatePatientFromAllergicReaction request per distinct PatientID, in order of
        /// first appearance. For example, patients 902, 902 and 950 give two requests. A failed
        /// send is caught for that item alone. Because the patient is then not added to
        /// items_Converted, a later item for the same patient tries again.
        /// </summary>
        private void CreateAllergicReactionWebJobMessages(List<ExtractAllergicReactionModel> items)
        {
            List<int> items_Converted = new List<int>();

            foreach (ExtractAllergicReactionModel item in items)
            {
                try
                {
                    if (!items_Converted.Contains(item.PatientID))
                    {
                        SendWebJobRequest(string.Format("UpdatePatientFromAllergicReaction {0}", item.PatientID));
                        items_Converted.Add(item.PatientID);
                    }
                }
                catch (Exception ex)
                {
                    string ex_Message = ex.InnerException == null ? string.Empty : ex.InnerException.Message;
                }
            }
        }

        /// <summary>
        /// Appointment dates follow the same mapping, filtering and MaxID rules as the allergic
        /// reaction import, without any follow-up messages. An item missing either mapping is
        /// removed from the caller's list, and its gap is added to errors.
        /// </summary>
        private ExtractCreateModel ProcessExtractedAppointmentDatesViaBulkInsert(List<ExtractAppointmentDateModel> items, int practiceID, List<string> errors, Dictionary<int, int> patientIDMapping, Dictionary<int, int> staffIDMapping)
        {
            const int sprocTimeout = 300;
            DateTime start = DateTime.Now;
            int recordCount = 0;
            int maxID = 0;
            SqlConnection cnn = null;

            try
            {
                var unmapped = new HashSet<ExtractAppointmentDateModel>();
                foreach (ExtractAppointmentDateModel item in items)
                {
                    if (patientIDMapping.ContainsKey(item.PatientID) && staffIDMapping.ContainsKey(item.StaffID))
                    {
                        int patientID = patientIDMapping[item.PatientID];
                        item.PatientID = patientID;
                        int staffID = staffIDMapping[item.StaffID];
                        item.StaffID = staffID;
                    }
                    else
                    {
                        unmapped.Add(item);
                        if (!patientIDMapping.ContainsKey(item.PatientID))
                        {
                            errors.Add(string.Format("ProcessExtractedAppointmentDatesViaBulkInsert - could not find a patient with id {0}", item.PatientID));
                        }
                        if (!staffIDMapping.ContainsKey(item.StaffID))
                        {
                            errors.Add(string.Format("ProcessExtractedAppointmentDatesViaBulkInsert - could not find a staff member with id {0}", item.StaffID));
                        }
                    }
                }
                items.RemoveAll(unmapped.Contains);

                cnn = new SqlConnection(Database.Connection.ConnectionString);
                cnn.Open();
                SqlCommand cmd = new SqlCommand("API.CreateAppointmentDates", cnn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = sprocTimeout;

                cmd.Parameters.Add(new SqlParameter("PracticeID", practiceID));
                cmd.Parameters.Add(new FullStreamingAppointmentDateRecord(items).GetSQLParameter());

                Console.WriteLine($"{DateTime.Now} -- Calling proc to read and import the data...");

                // The procedure receives only the mapped items, and nothing is read back from it.
                cmd.ExecuteNonQuery();

                // The timing records the count actually sent, after the unmapped items were
                // removed.
                TimeSpan duration = DateTime.Now - start;
                CreatePracticeExtractionTiming(practiceID, ExtractionTable.AppointmentDate, items.Count, duration);
                maxID = items.Concat(unmapped).Max(x => x.ID);
                recordCount = items.Count;
            }
            catch (Exception ex)
            {
                errors.Add("ProcessExtractedAppointmentDatesViaBulkInsert: Error occurred - " + ex.Message);
            }
            finally
            {
                cnn?.Close();
            }

            return new ExtractCreateModel()
            {
                RecordCount = recordCount,
                MaxID = maxID
            };
        }

        /// <summary>
        /// Clinical histories follow the appointment date pattern exactly. IDs are rewritten
        /// through both mappings, unmapped items are removed from the caller's list with errors,
        /// and MaxID is taken over all items received.
        /// </summary>
        private ExtractCreateModel ProcessExtractedClinicalHistoriesViaBulkInsert(List<ExtractClinicalHistoryModel> items, int practiceID, List<string> errors, Dictionary<int, int> patientIDMapping, Dictionary<int, int> staffIDMapping)
        {
            const int sprocTimeout = 300;
            DateTime start = DateTime.Now;
            int recordCount = 0;
            int maxID = 0;
            SqlConnection cnn = null;

            try
            {
                var unmapped = new HashSet<ExtractClinicalHistoryModel>();
                foreach (ExtractClinicalHistoryModel item in items)
                {
                    if (patientIDMapping.ContainsKey(item.PatientID) && staffIDMapping.ContainsKey(item.StaffID))
                    {
                        int patientID = patientIDMapping[item.PatientID];
                        item.PatientID = patientID;
                        int staffID = staffIDMapping[item.StaffID];
                        item.StaffID = staffID;
                    }
                    else
                    {
                        unmapped.Add(item);
                        if (!patientIDMapping.ContainsKey(item.PatientID))
                        {
                            errors.Add(string.Format("ProcessExtractedClinicalHistoriesViaBulkInsert - could not find a patient with id {0}", item.PatientID));
                        }
                        if (!staffIDMapping.ContainsKey(item.StaffID))
                        {
                            errors.Add(string.Format("ProcessExtractedClinicalHistoriesViaBulkInsert - could not find a staff member with id {0}", item.StaffID));
                        }
                    }
                }
                items.RemoveAll(unmapped.Contains);

                cnn = new SqlConnection(Database.Connection.ConnectionString);
                cnn.Open();
                SqlCommand cmd = new SqlCommand("API.CreateClinicalHistories", cnn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = sprocTimeout;

                cmd.Parameters.Add(new SqlParameter("PracticeID", practiceID));
                cmd.Parameters.Add(new FullStreamingClinicalHistoryRecord(items).GetSQLParameter());

                Console.WriteLine($"{DateTime.Now} -- Calling proc to read and import the data...");

                cmd.ExecuteNonQuery();

                TimeSpan duration = DateTime.Now - start;
                CreatePracticeExtractionTiming(practiceID, ExtractionTable.ClinicalHistory, items.Count, duration);
                // If the list was empty on entry, Max throws here after the procedure ran, so the
                // catch reports it and both returned values stay 0.
                maxID = items.Concat(unmapped).Max(x => x.ID);
                recordCount = items.Count;
            }
            catch (Exception ex)
            {
                errors.Add("ProcessExtractedClinicalHistoriesViaBulkInsert: Error occurred - " + ex.Message);
            }
            finally
            {
                cnn?.Close();
            }

            return new ExtractCreateModel()
            {
                RecordCount = recordCount,
                MaxID = maxID
            };
        }

        /// <summary>
        /// Consultations use the same mapping and filtering as the other dependent imports. They
        /// then start a background task over the sent items once the count and MaxID are set.
        /// </summary>
        private ExtractCreateModel ProcessExtractedConsultationsViaBulkInsert(List<ExtractConsultationModel> items, int practiceID, List<string> errors, Dictionary<int, int> patientIDMapping, Dictionary<int, int> staffIDMapping)
        {
            const int sprocTimeout = 300;
            DateTime start = DateTime.Now;
            int recordCount = 0;
            int maxID = 0;
            SqlConnection cnn = null;

            try
            {
                var unmapped = new HashSet<ExtractConsultationModel>();
                foreach (ExtractConsultationModel item in items)
                {
                    if (patientIDMapping.ContainsKey(item.PatientID) && staffIDMapping.ContainsKey(item.StaffID))
                    {
                        int patientID = patientIDMapping[item.PatientID];
                        item.PatientID = patientID;
                        int staffID = staffIDMapping[item.StaffID];
                        item.StaffID = staffID;
                    }
                    else
                    {
                        unmapped.Add(item);
                        if (!patientIDMapping.ContainsKey(item.PatientID))
                        {
                            errors.Add(string.Format("ProcessExtractedConsultationsViaBulkInsert - could not find a patient with id {0}", item.PatientID));
                        }
                        if (!staffIDMapping.ContainsKey(item.StaffID))
                        {
                            errors.Add(string.Format("ProcessExtractedConsultationsViaBulkInsert - could not find a staff member with id {0}", item.StaffID));
                        }
                    }
                }
                items.RemoveAll(unmapped.Contains);

                cnn = new SqlConnection(Database.Connection.ConnectionString);
                cnn.Open();
                SqlCommand cmd = new SqlCommand("API.CreateConsultations", cnn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = sprocTimeout;

                cmd.Parameters.Add(new SqlParameter("PracticeID", practiceID));
                cmd.Parameters.Add(new FullStreamingConsultationRecord(items).GetSQLParameter());

                Console.WriteLine($"{DateTime.Now} -- Calling proc to read and import the data...");

                cmd.ExecuteNonQuery();

                TimeSpan duration = DateTime.Now - start;
                CreatePracticeExtractionTiming(practiceID, ExtractionTable.Consultation, items.Count, duration);
                maxID = items.Concat(unmapped).Max(x => x.ID);
                recordCount = items.Count;

                // Because the task starts after Max, an empty list throws before any task is
                // created. The task is not awaited and works on the same list the caller holds.
                var task = new Task(() => { CreateConsultationWebJobMessages(items); });
                task.Start();
            }
            catch (Exception ex)
            {
                errors.Add("ProcessExtractedConsultationsViaBulkInsert: Error occurred - " + ex.Message);
            }
            finally
            {
                cnn?.Close();
            }

            return new ExtractCreateModel()
            {
                RecordCount = recordCount,
                MaxID = maxID
            };
        }
        #endregion
        #endregion
        #endregion
    }
}
