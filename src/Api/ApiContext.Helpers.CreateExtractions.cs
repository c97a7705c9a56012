/*
 * Imports extracted practice records into the database through stored procedures, and writes audit
 * and timing rows about each import. The five bulk methods share one path: they rewrite source
 * patient, staff or pregnancy ids through caller-supplied mappings, set aside and report items
 * that cannot be mapped, stream the rest as one parameter to an API procedure, log the elapsed
 * time, and return the imported count and highest source id. The bulk methods append failures to
 * the shared errors list and never throw, while the single-record and audit helpers rethrow as a
 * new Exception. The pregnancy import fills the pregnancy id mapping that the birth import reads,
 * so births can only map pregnancies already placed there. A last helper posts a text payload to
 * an Azure storage queue.
 */
using System.Data.SqlClient;
using LanraTec.Models.Api;
using System;
using System.Collections.Generic;
using LanraTec.Models.Enumerations;
using System.Linq;
using AutoMapper;
using LanraTec.Data.PracticeSoftware;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Queue;
using Microsoft.Azure;

namespace LanraTec.Data.Api
{
    public sealed partial class ApiContext
    {
        /// <summary>
        /// Rewrites each pregnancy's PatientID through patientIDMapping and sends the mapped items
        /// to API.CreatePregnancies. It is the only bulk method here that reads rows back: each
        /// original and new pregnancy id pair is added to pregnancyIDMapping, which the birth
        /// import then uses. Returns RecordCount and MaxID, both 0 when any step throws.
        /// </summary>
        private ExtractCreateModel ProcessExtractedPregnanciesViaBulkInsert(List<ExtractPregnancyModel> items, int practiceID, List<string> errors, Dictionary<int, int> patientIDMapping, Dictionary<int, int> pregnancyIDMapping)
        {
            // Start of the timed span; the timing row covers id mapping, the procedure call and
            // reading its results, not just the database work.
            var before = System.DateTime.Now;

            // count and maxID are assigned only at the very end of the try block, so any exception
            // leaves the returned model at 0 and 0.
            var count = 0;
            var maxID = 0;

            // Declared outside the try so finally can close it; it stays null if the failure
            // happens before the connection is created.
            SqlConnection connection = null;
            try
            {
                // Items are collected here and removed after the loop because a List cannot be
                // changed while foreach is enumerating it.
                var unmapped = new HashSet<ExtractPregnancyModel>();
                foreach (var item in items)
                {
                    if (patientIDMapping.ContainsKey(item.PatientID))
                    {
                        // The item is changed in place, so the caller's objects now hold the new
                        // id: a source patient 17 mapped to 503 leaves PatientID as 503.
                        var mappedPatientID = patientIDMapping[item.PatientID];
                        item.PatientID = mappedPatientID;
                    }
                    else if (!patientIDMapping.ContainsKey(item.PatientID))
                    {
                        // The unmapped item keeps its source PatientID and stays in this set, so
                        // it still counts toward MaxID below.
                        unmapped.Add(item);
                        // A missing patient is recorded in errors, and the item is left out of the
                        // import.
                        errors.Add(string.Format("ProcessExtractedPregnanciesViaBulkInsert - could not find a patient with id {0}", item.PatientID));
                    }
                }
                // From here on items holds only mapped records, and its Count is what the timing
                // row and RecordCount report.
                items.RemoveAll(unmapped.Contains);

                // A separate SqlConnection is built from the context's connection string and
                // closed in finally, apart from the Database.ExecuteSqlCommand calls used by the
                // other helpers.
                connection = new SqlConnection(Database.Connection.ConnectionString);
                connection.Open();
                // The timeout is 5 * 60 = 300 seconds, allowing for large batches.
                var command = new SqlCommand("API.CreatePregnancies", connection)
                {
                    CommandType = System.Data.CommandType.StoredProcedure,
                    CommandTimeout = 5 * 60
                };
                command.Parameters.Add(new SqlParameter("PracticeID", practiceID));
                // The whole mapped list goes to the procedure as one parameter built by the
                // streaming record class, instead of one call per row.
                command.Parameters.Add(new FullStreamingPregnancyRecord(items).GetSQLParameter());
                System.Console.WriteLine("{0} -- Calling proc to read and import the data...", System.DateTime.Now);

                // The two columns are declared before Load so the procedure's result columns fill
                // them by name.
                var dt = new System.Data.DataTable();
                dt.Columns.Add(new System.Data.DataColumn("OriginalPregnancyID", typeof(int)));
                dt.Columns.Add(new System.Data.DataColumn("NewPregnancyID", typeof(int)));
                // The reader's rows are loaded into memory before the mapping loop runs.
                dt.Load(command.ExecuteReader());

                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    // Values pass through ToString and int.Parse; a value that does not parse
                    // throws, lands in the catch below, and leaves pregnancyIDMapping with only
                    // the pairs added so far.
                    var originalID = int.Parse(dr["OriginalPregnancyID"].ToString());
                    var newID = int.Parse(dr["NewPregnancyID"].ToString());
                    // Only the first pair for an original id is kept; a repeated original id, or
                    // one the caller's mapping already holds, is skipped instead of making
                    // Dictionary.Add throw.
                    if (!pregnancyIDMapping.ContainsKey(originalID))
                        pregnancyIDMapping.Add(originalID, newID);
                }
            
                var after = System.DateTime.Now;
                var diff = after - before;
                // Logs the count of records sent, not counting unmapped ones. This helper rethrows
                // on failure, so a failure here turns the whole call into an error with a zero
                // result after the import procedure has already run.
                CreatePracticeExtractionTiming(practiceID, ExtractionTable.Pregnancy, items.Count, diff);
                // The maximum covers imported and unmapped items alike, e.g. imported ids 4 and 9
                // plus unmapped 12 give 12. With both empty, Max throws on the empty sequence, the
                // catch records it, and 0 and 0 are returned.
                maxID = items.Concat(unmapped).Max(x => x.ID);
                count = items.Count;
            }
            catch (Exception ex)
            {
                // Every exception is reduced to its Message and appended to errors; nothing is
                // rethrown to the caller.
                errors.Add("ProcessExtractedPregnanciesViaBulkInsert: Error occurred - " + ex.Message);
            }
            finally
            {
                // The null-conditional call covers failures that happen before the connection is
                // created.
                connection?.Close();
            }

            return new ExtractCreateModel()
            {
                RecordCount = count,
                MaxID = maxID
            };
        }

        /// <summary>
        /// Maps both PatientID and StaffID, then sends the mapped prescriptions to
        /// API.CreatePrescriptions. It returns the count and highest source id in the same way as
        /// the pregnancy import, but reads nothing back, so no prescription id mapping is produced.
        /// </summary>
        private ExtractCreateModel ProcessExtractedPrescriptionsViaBulkInsert(List<ExtractPrescriptionModel> items, int practiceID, List<string> errors, Dictionary<int, int> patientIDMapping, Dictionary<int, int> staffIDMapping)
        {
            var before = System.DateTime.Now;

            var count = 0;
            var maxID = 0;

            SqlConnection connection = null;
            try
            {
                var unmapped = new HashSet<ExtractPrescriptionModel>();
                foreach (var item in items)
                {
                    // An item is rewritten only when both ids map; if either is missing, neither
                    // id is changed and the item keeps its source values.
                    if (patientIDMapping.ContainsKey(item.PatientID) && staffIDMapping.ContainsKey(item.StaffID))
                    {
                        var mappedPatientID = patientIDMapping[item.PatientID];
                        item.PatientID = mappedPatientID;
                        var mappedStaffID = staffIDMapping[item.StaffID];
                        item.StaffID = mappedStaffID;
                    }
                    else
                    {
                        // One unmapped item can add two error lines, one for the patient and one
                        // for the staff member.
                        unmapped.Add(item);
                        if (!patientIDMapping.ContainsKey(item.PatientID))
                        {
                            errors.Add(string.Format("ProcessExtractedPrescriptionsViaBulkInsert - could not find a patient with id {0}", item.PatientID));
                        }
                        if (!staffIDMapping.ContainsKey(item.StaffID))
                        {
                            errors.Add(string.Format("ProcessExtractedPrescriptionsViaBulkInsert - could not find a staff member with id {0}", item.StaffID));
                        }
                    }
                }
                // Removal happens after the loop for the same reason as in the pregnancy import:
                // the list is still being enumerated inside it.
                items.RemoveAll(unmapped.Contains);

                connection = new SqlConnection(Database.Connection.ConnectionString);
                connection.Open();
                var command = new SqlCommand("API.CreatePrescriptions", connection)
                {
                    CommandType = System.Data.CommandType.StoredProcedure,
                    CommandTimeout = 5 * 60
                };
                command.Parameters.Add(new SqlParameter("PracticeID", practiceID));
                command.Parameters.Add(new FullStreamingPrescriptionRecord(items).GetSQLParameter());
                System.Console.WriteLine("{0} -- Calling proc to read and import the data...", System.DateTime.Now);
                // ExecuteNonQuery discards any rows the procedure returns; success means only that
                // no exception was raised.
                command.ExecuteNonQuery();

                var after = System.DateTime.Now;
                var diff = after - before;
                CreatePracticeExtractionTiming(practiceID, ExtractionTable.Prescription, items.Count, diff);
                // Includes unmapped items, so MaxID can exceed the highest imported id; an empty
                // batch throws here and ends in the catch.
                maxID = items.Concat(unmapped).Max(x => x.ID);
                count = items.Count;
            }
            catch (Exception ex)
            {
                errors.Add("ProcessExtractedPrescriptionsViaBulkInsert: Error occurred - " + ex.Message);
            }
            finally
            {
                connection?.Close();
            }

            return new ExtractCreateModel()
            {
                RecordCount = count,
                MaxID = maxID
            };
        }

        /// <summary>
        /// Same steps as the prescription import, with patient and staff mapping, but it targets
        /// API.CreateVisitReasons and logs its timing under ExtractionTable.VisitReason.
        /// </summary>
        private ExtractCreateModel ProcessExtractedVisitReasonsViaBulkInsert(List<ExtractVisitReasonModel> items, int practiceID, List<string> errors, Dictionary<int, int> patientIDMapping, Dictionary<int, int> staffIDMapping)
        {
            var before = System.DateTime.Now;

            var count = 0;
            var maxID = 0;

            SqlConnection connection = null;
            try
            {
                var unmapped = new HashSet<ExtractVisitReasonModel>();
                foreach (var item in items)
                {
                    // Both mappings must hold the item's keys before either id is rewritten.
                    if (patientIDMapping.ContainsKey(item.PatientID) && staffIDMapping.ContainsKey(item.StaffID))
                    {
                        var mappedPatientID = patientIDMapping[item.PatientID];
                        item.PatientID = mappedPatientID;
                        var mappedStaffID = staffIDMapping[item.StaffID];
                        item.StaffID = mappedStaffID;
                    }
                    else
                    {
                        // The item stays in the set with its source ids, so it is excluded from
                        // the import but still counts toward MaxID.
                        unmapped.Add(item);
                        if (!patientIDMapping.ContainsKey(item.PatientID))
                        {
                            errors.Add(string.Format("ProcessExtractedVisitReasonsViaBulkInsert - could not find a patient with id {0}", item.PatientID));
                        }
                        if (!staffIDMapping.ContainsKey(item.StaffID))
                        {
                            errors.Add(string.Format("ProcessExtractedVisitReasonsViaBulkInsert - could not find a staff member with id {0}", item.StaffID));
                        }
                    }
                }
                items.RemoveAll(unmapped.Contains);

                connection = new SqlConnection(Database.Connection.ConnectionString);
                connection.Open();
                var command = new SqlCommand("API.CreateVisitReasons", connection)
                {
                    CommandType = System.Data.CommandType.StoredProcedure,
                    CommandTimeout = 5 * 60
                };
                command.Parameters.Add(new SqlParameter("PracticeID", practiceID));
                command.Parameters.Add(new FullStreamingVisitReasonRecord(items).GetSQLParameter());
                System.Console.WriteLine("{0} -- Calling proc to read and import the data...", System.DateTime.Now);
                // No result rows are read, so there is no visit reason id mapping for later
                // imports to use.
                command.ExecuteNonQuery();

                var after = System.DateTime.Now;
                var diff = after - before;
                CreatePracticeExtractionTiming(practiceID, ExtractionTable.VisitReason, items.Count, diff);
                // Highest source id across imported and unmapped items; an empty batch throws and
                // the catch returns zeros.
                maxID = items.Concat(unmapped).Max(x => x.ID);
                count = items.Count;
            }
            catch (Exception ex)
            {
                errors.Add("ProcessExtractedVisitReasonsViaBulkInsert: Error occurred - " + ex.Message);
            }
            finally
            {
                connection?.Close();
            }

            return new ExtractCreateModel()
            {
                RecordCount = count,
                MaxID = maxID
            };
        }

        /// <summary>
        /// Same steps as the prescription import, sending mapped pap smear records to
        /// API.CreatePapSmears and timing them under ExtractionTable.PapSmear.
        /// </summary>
        private ExtractCreateModel ProcessExtractedPapSmearsViaBulkInsert(List<ExtractPapSmearModel> items, int practiceID, List<string> errors, Dictionary<int, int> patientIDMapping, Dictionary<int, int> staffIDMapping)
        {
            var before = System.DateTime.Now;

            var count = 0;
            var maxID = 0;

            SqlConnection connection = null;
            try
            {
                var unmapped = new HashSet<ExtractPapSmearModel>();
                foreach (var item in items)
                {
                    // Patient and staff ids are rewritten together or not at all.
                    if (patientIDMapping.ContainsKey(item.PatientID) && staffIDMapping.ContainsKey(item.StaffID))
                    {
                        var mappedPatientID = patientIDMapping[item.PatientID];
                        item.PatientID = mappedPatientID;
                        var mappedStaffID = staffIDMapping[item.StaffID];
                        item.StaffID = mappedStaffID;
                    }
                    else
                    {
                        // Errors name each missing key separately, so an item missing both adds
                        // two lines.
                        unmapped.Add(item);
                        if (!patientIDMapping.ContainsKey(item.PatientID))
                        {
                            errors.Add(string.Format("ProcessExtractedPapSmearsViaBulkInsert - could not find a patient with id {0}", item.PatientID));
                        }
                        if (!staffIDMapping.ContainsKey(item.StaffID))
                        {
                            errors.Add(string.Format("ProcessExtractedPapSmearsViaBulkInsert - could not find a staff member with id {0}", item.StaffID));
                        }
                    }
                }
                items.RemoveAll(unmapped.Contains);

                connection = new SqlConnection(Database.Connection.ConnectionString);
                connection.Open();
                var command = new SqlCommand("API.CreatePapSmears", connection)
                {
                    CommandType = System.Data.CommandType.StoredProcedure,
                    CommandTimeout = 5 * 60
                };
                command.Parameters.Add(new SqlParameter("PracticeID", practiceID));
                command.Parameters.Add(new FullStreamingPapSmearRecord(items).GetSQLParameter());
                System.Console.WriteLine("{0} -- Calling proc to read and import the data...", System.DateTime.Now);
                // The single procedure call imports every mapped item in one round trip.
                command.ExecuteNonQuery();

                var after = System.DateTime.Now;
                var diff = after - before;
                CreatePracticeExtractionTiming(practiceID, ExtractionTable.PapSmear, items.Count, diff);
                // Computed only after a successful call, so a failed call still returns 0 for
                // MaxID.
                maxID = items.Concat(unmapped).Max(x => x.ID);
                count = items.Count;
            }
            catch (Exception ex)
            {
                errors.Add("ProcessExtractedPapSmearsViaBulkInsert: Error occurred - " + ex.Message);
            }
            finally
            {
                connection?.Close();
            }

            return new ExtractCreateModel()
            {
                RecordCount = count,
                MaxID = maxID
            };
        }

        /// <summary>
        /// Maps PatientID through patientIDMapping and PregnancyID through pregnancyIDMapping, then
        /// sends the births to API.CreateBirths. Any pregnancy not yet in pregnancyIDMapping leaves
        /// its birth unmapped and reported.
        /// </summary>
        private ExtractCreateModel ProcessExtractedBirthsViaBulkInsert(List<ExtractBirthModel> items, int practiceID, List<string> errors, Dictionary<int, int> patientIDMapping, Dictionary<int, int> pregnancyIDMapping)
        {
            var before = System.DateTime.Now;

            var count = 0;
            var maxID = 0;

            SqlConnection connection = null;
            try
            {
                var unmapped = new HashSet<ExtractBirthModel>();
                foreach (var item in items)
                {
                    // A birth whose pregnancy id is absent from the mapping is left out of the
                    // import even when its patient maps.
                    if (patientIDMapping.ContainsKey(item.PatientID) && pregnancyIDMapping.ContainsKey(item.PregnancyID))
                    {
                        var mappedPatientID = patientIDMapping[item.PatientID];
                        item.PatientID = mappedPatientID;
                        var mappedPregnancyID = pregnancyIDMapping[item.PregnancyID];
                        item.PregnancyID = mappedPregnancyID;
                    }
                    else
                    {
                        unmapped.Add(item);
                        if (!patientIDMapping.ContainsKey(item.PatientID))
                        {
                            // This method's error messages use the label
                            // ProcessExtractedBirthRecordsViaBulkInsert, not the method's own
                            // name, so error lists show that text.
                            errors.Add(string.Format("ProcessExtractedBirthRecordsViaBulkInsert - could not find a patient with id {0}", item.PatientID));
                        }
                        if (!pregnancyIDMapping.ContainsKey(item.PregnancyID))
                        {
                            errors.Add(string.Format("ProcessExtractedBirthRecordsViaBulkInsert - could not find a pregnancy with id {0}", item.PregnancyID));
                        }
                    }
                }
                // Only items with both ids rewritten remain for the procedure call.
                items.RemoveAll(unmapped.Contains);

                connection = new SqlConnection(Database.Connection.ConnectionString);
                connection.Open();
                var command = new SqlCommand("API.CreateBirths", connection)
                {
                    CommandType = System.Data.CommandType.StoredProcedure,
                    CommandTimeout = 5 * 60
                };
                command.Parameters.Add(new SqlParameter("PracticeID", practiceID));
                command.Parameters.Add(new FullStreamingBirthRecord(items).GetSQLParameter());
                System.Console.WriteLine("{0} -- Calling proc to read and import the data...", System.DateTime.Now);
                command.ExecuteNonQuery();

                var after = System.DateTime.Now;
                var diff = after - before;
                // Timing is filed under ExtractionTable.BirthRecord.
                CreatePracticeExtractionTiming(practiceID, ExtractionTable.BirthRecord, items.Count, diff);
                // Highest source id across imported and unmapped births; an empty batch throws and
                // the catch returns zeros.
                maxID = items.Concat(unmapped).Max(x => x.ID);
                count = items.Count;
            }
            catch (Exception ex)
            {
                errors.Add("ProcessExtractedBirthRecordsViaBulkInsert: Error occurred - " + ex.Message);
            }
            finally
            {
                connection?.Close();
            }

            return new ExtractCreateModel()
            {
                RecordCount = count,
                MaxID = maxID
            };
        }


        /// <summary>
        /// Passes the practice id and the highest patient id to API.UpdatePracticeDetails. Any
        /// failure is rethrown as a plain Exception that carries only the inner message, so the
        /// original exception type and stack trace are not kept.
        /// </summary>
        private void UpdatePracticeDetails(int practiceID, int maxPatientID)
        {
            var proc = "[API].[UpdatePracticeDetails]";

            try
            {
                // Values go in as named SqlParameters referenced in the EXEC text, not
                // concatenated into it; only the fixed procedure name is concatenated.
                Database.ExecuteSqlCommand(
                    "EXEC " + proc + " @PracticeID, @MaxPatientID",
                    new SqlParameter("PracticeID", practiceID), new SqlParameter("MaxPatientID", maxPatientID)
                );
            }
            catch (Exception ex)
            {
                throw new Exception("UpdatePracticeDetails: Error executing " + proc + ". Error was " + ex.Message);
            }
        }

        /// <summary>
        /// Writes one audit row per bulk import with the practice, table enum, record count and
        /// elapsed TimeSpan. It rethrows failures, and each bulk method calls it inside its own
        /// try, so a failure here shows up in that method's errors list.
        /// </summary>
        private void CreatePracticeExtractionTiming(int practiceID, ExtractionTable extractionTable, int count, TimeSpan time)
        {
            var proc = "[Audit].[CreatePracticeExtractionTiming]";

            try
            {
                // The ExtractionTable value goes in directly as a parameter value, and the
                // TimeSpan as the time taken.
                Database.ExecuteSqlCommand(
                    "EXEC " + proc + " @PracticeID, @ExtractionTableID, @NumberOfRecords, @TimeTaken",
                    new SqlParameter("PracticeID", practiceID),
                    new SqlParameter("ExtractionTableID", extractionTable),
                    new SqlParameter("NumberOfRecords", count),
                    new SqlParameter("TimeTaken", time)
                );
            }
            catch (Exception ex)
            {
                throw new Exception("CreatePracticeExtractionTiming: Error executing " + proc + ". Error was " + ex.Message);
            }
        }

        /// <summary>
        /// Writes one audit row for a whole extraction call, combining the model's own timings and
        /// counts with the caller's compression, transfer, decompression, processing and total API
        /// times.
        /// </summary>
        private void CreatePracticeExtractionPayload(int practiceID, bool auditExtract, string payloadJson, string json, ExtractModel model, TimeSpan processingTime, int numberOfRecordsProcessed, TimeSpan compressionTime, TimeSpan transferTime, TimeSpan decompressionTime, TimeSpan apiTotalTime)
        {
            // Sizes are string lengths in characters, taken before the bodies may be blanked, so
            // the sizes are recorded even when the bodies are not.
            var compressedPayloadSize = payloadJson.Length;
            var unCompressedPayloadSize = json.Length;

            // When auditing is off, both JSON bodies are sent as empty strings and only their
            // sizes reach the audit row.
            if (auditExtract == false)
            {
                payloadJson = string.Empty;

                json = string.Empty;
            }

            var errors = string.Empty;

            // model.Errors must not be null, because Any is called on it. Entries are joined with
            // commas and no spaces, e.g. two messages a and b become "a,b".
            if (model.Errors.Any())
            {
                errors = string.Join(",", model.Errors);
            }

            var proc = "[Audit].[CreatePracticeExtractionPayload]";

            try
            {
                // Sixteen parameters are bound by name; the name list in the EXEC text must match
                // the procedure's parameter order.
                Database.ExecuteSqlCommand(
                    "EXEC " + proc + " @PracticeID, @PayloadJson, @Errors, @ExtractPollingPeriod, @ExtractRecordCount, @LocalDatabaseProcessingTime, @ExtractionProcessingTime, @CompressionTime, @TransferTime, @DecompressionTime, @NumberOfRecordsExtracted,@ProcessingTime, @APITotalTime, @NumberOfRecordsProcessed,@CompressedSize,@UnCompressedSize",
                    new SqlParameter("PracticeID", practiceID),
                    new SqlParameter("PayloadJson", payloadJson),
                    new SqlParameter("Errors", errors),
                    new SqlParameter("ExtractPollingPeriod", model.ExtractPollingPeriod),
                    new SqlParameter("ExtractRecordCount", model.ExtractRecordCount),
                    new SqlParameter("LocalDatabaseProcessingTime", model.LocalDatabaseProcessingTime),
                    new SqlParameter("ExtractionProcessingTime", model.ExtractProcessingTime),
                    new SqlParameter("CompressionTime", compressionTime),
                    new SqlParameter("TransferTime", transferTime),
                    new SqlParameter("DecompressionTime", decompressionTime),
                    new SqlParameter("NumberOfRecordsExtracted", model.NumberOfRecords),
                    new SqlParameter("ProcessingTime", processingTime),
                    new SqlParameter("APITotalTime", apiTotalTime),
                    new SqlParameter("NumberOfRecordsProcessed", numberOfRecordsProcessed),
                    new SqlParameter("CompressedSize", compressedPayloadSize),
                    new SqlParameter("UnCompressedSize", unCompressedPayloadSize)
                );
            }
            catch (Exception ex)
            {
                throw new Exception("CreatePracticeExtractionPayload: Error executing " + proc + ". Error was " + ex.Message);
            }
        }

        private int GetMaximumIDForTableByPractice(int practiceID, ExtractionTable tableID)
        {
            ValidateParameter(practiceID, nameof(practiceID), "PracticeID");

            // The parameter is marked Output so that its Value holds the procedure's result once
            // the call returns.
            var outputParameter = new SqlParameter("@MaxID", System.Data.SqlDbType.Int)
            {
                Direction = System.Data.ParameterDirection.Output
            };

            Database.ExecuteSqlCommand(
                    "EXEC [API].[GetMaximumIDForTableByPractice] @PracticeID, @ExtractionTableID, @MaxID OUT",
                    new SqlParameter("PracticeID", practiceID),
                    new SqlParameter("ExtractionTableID", tableID),
                    outputParameter
                );

            // The value goes through ToString and int.Parse, so a NULL output does not parse and
            // throws; this method does not catch it.
            return int.Parse(outputParameter.Value.ToString());
        }

        private int CreatePatientVisitRecord(int practiceID, ExtractPatientVisitModel model)
        {
            var proc = "[API].[CreatePatientVisit]";

            // A null Updated is replaced with DBNull.Value, so the procedure receives SQL NULL; a
            // parameter whose Value is null would be treated as not supplied.
            var updatedParameter = new SqlParameter("@Updated", System.Data.SqlDbType.DateTime, 1)
            {
                IsNullable = true,
                Value = model.Updated ?? (object)DBNull.Value
            };
            // MDStatusCode and BPRecordStatus follow the same null-to-DBNull rule as Updated.
            var mdStatusCodeParameter = new SqlParameter("@MDStatusCode", System.Data.SqlDbType.Char, 1)
            {
                IsNullable = true,
                Value = model.MDStatusCode ?? (object)DBNull.Value
            };
            var bpRecordStatusParameter = new SqlParameter("@BPRecordStatus", System.Data.SqlDbType.Int)
            {
                IsNullable = true,
                Value = model.BPRecordStatus ?? (object)DBNull.Value
            };
            // Read after the call; the (int) cast needs the procedure to have set a value.
            var newIDParameter = new SqlParameter("@NewID", System.Data.SqlDbType.Int)
            {
                Direction = System.Data.ParameterDirection.Output
            };

            try
            {
                // Location is never sent as NULL: a null or empty value becomes an empty string.
                var location = !string.IsNullOrEmpty(model.Location) ? model.Location : "";
                Database.ExecuteSqlCommand(
                    "EXEC " + proc + " @PatientVisitID, @PracticeID, @PatientID, @StaffID, @VisitDate, @Cancelled, @Location, @MDStatusCode, @BPRecordStatus, @Created, @Updated, @NewID out",
                    new SqlParameter("PatientVisitID", model.ID),
                    new SqlParameter("PracticeID", practiceID),
                    new SqlParameter("PatientID", model.PatientID),
                    new SqlParameter("StaffID", model.StaffID),
                    new SqlParameter("VisitDate", model.VisitDate),
                    new SqlParameter("Cancelled", model.Cancelled),
                    new SqlParameter("Location", location),
                    mdStatusCodeParameter,
                    bpRecordStatusParameter,
                    new SqlParameter("Created", model.Created),
                    updatedParameter,
                    newIDParameter
                );

                // Returns the id the procedure assigned; the model's ID goes in separately as
                // @PatientVisitID.
                return (int)newIDParameter.Value;
            }
            catch (Exception ex)
            {
                // Failures are rethrown with only the message text kept.
                throw new Exception("CreatePatientVisitRecord: Error executing " + proc + ". Error was " + ex.Message);
            }
        }

        private int CreatePathologyRequestRecord(int practiceID, ExtractPathologyRequestModel model)
        {
            var proc = "[API].[CreatePathologyRequest]";

            var updatedParameter = new SqlParameter("@Updated", System.Data.SqlDbType.DateTime, 1)
            {
                IsNullable = true,
                Value = model.Updated ?? (object)DBNull.Value
            };
            var mdStatusCodeParameter = new SqlParameter("@MDStatusCode", System.Data.SqlDbType.Char, 1)
            {
                IsNullable = true,
                Value = model.MDStatusCode ?? (object)DBNull.Value
            };
            var bpRecordStatusParameter = new SqlParameter("@BPRecordStatus", System.Data.SqlDbType.Int)
            {
                IsNullable = true,
                Value = model.BPRecordStatus ?? (object)DBNull.Value
            };
            var newIDParameter = new SqlParameter("@NewID", System.Data.SqlDbType.Int)
            {
                Direction = System.Data.ParameterDirection.Output
            };

            // RequestDate and ReportDate may be null, and then they are sent as SQL NULL.
            var requestDateParameter = new SqlParameter("@RequestDate", System.Data.SqlDbType.DateTime, 1)
            {
                IsNullable = true,
                Value = model.RequestDate ?? (object)DBNull.Value
            };
            var reportDateParameter = new SqlParameter("@ReportDate", System.Data.SqlDbType.DateTime, 1)
            {
                IsNullable = true,
                Value = model.ReportDate ?? (object)DBNull.Value
            };

            try
            {
                // Parameter objects are passed in the order the EXEC text names them.
                Database.ExecuteSqlCommand(
                    "EXEC " + proc + " @PatientID, @PathologyRequestID, @PracticeID, @RequestDate, @ReportDate, @MDStatusCode, @BPRecordStatus, @Created, @Updated, @NewID out",
                    new SqlParameter("PatientID", model.PatientID),
                    new SqlParameter("PathologyRequestID", model.ID),
                    new SqlParameter("PracticeID", practiceID),
                    requestDateParameter,
                    reportDateParameter,
                    mdStatusCodeParameter,
                    bpRecordStatusParameter,
                    new SqlParameter("Created", model.Created),
                    updatedParameter,
                    newIDParameter
                );

                // The new id is read from the output parameter once the call has returned.
                return (int)newIDParameter.Value;
            }
            catch (Exception ex)
            {
                throw new Exception("CreatePathologyRequestRecord: Error executing " + proc + ". Error was " + ex.Message);
            }
        }


        private int CreateStaffRecord(int practiceID, ExtractStaffModel model)
        {
            var proc = "[API].[CreateStaff]";

            var newIDParameter = new SqlParameter("@NewID", System.Data.SqlDbType.Int)
            {
                Direction = System.Data.ParameterDirection.Output
            };
            // StatusCode, RecordStatus, MDStatusCode, BPRecordStatus and Updated may each be null,
            // and then each is sent as SQL NULL.
            var statusCodeParameter = new SqlParameter("@StatusCode", System.Data.SqlDbType.Char, 1)
            {
                IsNullable = true,
                Value = model.StatusCode ?? (object)DBNull.Value
            };
            var recordStatusParameter = new SqlParameter("@RecordStatus", System.Data.SqlDbType.Int)
            {
                IsNullable = true,
                Value = model.RecordStatus ?? (object)DBNull.Value
            };
            var updatedParameter = new SqlParameter("@Updated", System.Data.SqlDbType.DateTime, 1)
            {
                IsNullable = true,
                Value = model.Updated ?? (object)DBNull.Value
            };
            var mdStatusCodeParameter = new SqlParameter("@MDStatusCode", System.Data.SqlDbType.Char, 1)
            {
                IsNullable = true,
                Value = model.MDStatusCode ?? (object)DBNull.Value
            };
            var bpRecordStatusParameter = new SqlParameter("@BPRecordStatus", System.Data.SqlDbType.Int)
            {
                IsNullable = true,
                Value = model.BPRecordStatus ?? (object)DBNull.Value
            };
            
            try
            {
                // Created is the only timestamp that is always sent with a value.
                Database.ExecuteSqlCommand(
                    "EXEC " + proc + " @PracticeID, @StaffID, @StatusCode, @RecordStatus, @MDStatusCode, @BPRecordStatus, @Created, @Updated, @NewID out",
                    new SqlParameter("PracticeID", practiceID),
                    new SqlParameter("StaffID", model.ID),
                    statusCodeParameter,
                    recordStatusParameter,
                    mdStatusCodeParameter,
                    bpRecordStatusParameter,
                    new SqlParameter("Created", model.Created),
                    updatedParameter,
                    newIDParameter
                );

                // Failures go to the catch below and are rethrown with the procedure name and the
                // inner message.
                return (int)newIDParameter.Value;
            }
            catch (Exception ex)
            {
                throw new Exception("CreateStaffRecord: Error executing " + proc + ". Error was " + ex.Message);
            }
        }

        /// <summary>
        /// Posts the payload as one message to an Azure storage queue. Each call reads the storage
        /// connection string and the queue name from configuration and creates the queue if it is
        /// missing.
        /// </summary>
        private void SendWebJobRequest(string payload)
        {
            // A null or empty payload returns without touching storage.
            if (string.IsNullOrEmpty(payload))
                return;

            // The connection string comes from the StorageConnectionString setting, and parsing
            // throws if it is not valid.
            var storageAccount = CloudStorageAccount.Parse(CloudConfigurationManager.GetSetting("StorageConnectionString"));
            // Create the queue client.
            var queueClient = storageAccount.CreateCloudQueueClient();

            // Retrieve a reference to a queue.
            var fromConfigration = CloudConfigurationManager.GetSetting("QueueName");
            // The queue name is read from the QueueName setting on each call.
            var WebJobQueue = queueClient.GetQueueReference(fromConfigration);

            // Create the queue if it doesn't already exist.
            WebJobQueue.CreateIfNotExists();

            // The payload is sent as the message body unchanged.
            var message = new CloudQueueMessage(payload);
            // AddMessage is the only step that puts data on the queue; the peek below does not
            // remove or change any message.
            WebJobQueue.AddMessage(message);

            // Peek at the next message.
            var peekedMessage = WebJobQueue.PeekMessage();
            // The peek shows the message at the front of the queue, which is not the one just
            // added if older messages are still waiting; an empty queue prints nothing.
            if (peekedMessage != null)
                Console.WriteLine(peekedMessage.AsString);
        }
    }
}
