/*
 * Gives the API layer access to a SQL Server database, almost wholly through stored procedures
 * rather than mapped entity sets. Most calls go through Entity Framework's Database.SqlQuery or
 * ExecuteSqlCommand with named SqlParameter objects, and most check their arguments first with
 * ValidateParameter. The bulk ACG calls instead open a separate SqlConnection from the context's
 * connection string and pass a whole list as one streamed table-valued parameter built by a
 * FullStreaming record wrapper. In the ACG flow, trigger details go to a procedure that returns
 * four result sets, and those sets are mapped into one ACGInputFileData object. Some no-tracking
 * query properties and the model configuration cover the entity types the context maps.
 */
namespace LanraTec.Data.Api
{
    using Attributes;
    using global::AutoMapper;
    using Entities;
    using Models.Api;
    using PracticeSoftware;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.ModelConfiguration.Conventions;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Reflection;

	public sealed partial class ApiContext : BaseDbContext 
	{
        /// <summary>
        /// Returns the first row of the procedure's result, or null when it returns no rows; any
        /// further rows are ignored.
        /// </summary>
        public ACGTrigger GetACGTrigger()
        {
            return this.Database.SqlQuery<ACGTrigger>("EXEC [API].[GetACGTrigger]").FirstOrDefault();
        }

        /// <summary>
        /// ToList runs the query here rather than when the caller enumerates; an empty result gives
        /// an empty list.
        /// </summary>
        public List<ACGTriggerDetail> GetACGTriggerDetail()
        {
            return this.Database.SqlQuery<ACGTriggerDetail>("EXEC [API].[GetACGTriggerDetail]").ToList();
        }

        /// <summary>
        /// Sends the trigger detail list to API.CreateACGFileCombined and splits the returned
        /// result sets by position: the first fills File1Data, the second File2Data, and so on up
        /// to four. Any fifth or later set is read and dropped. The four lists start empty, so a
        /// set the procedure does not return leaves its list empty rather than null.
        /// </summary>
        public Entities.ACGInputFileData GetACGLatestFileData(List<Entities.ACGTriggerDetail> list)
        {
            // Declared outside the try so the finally block can close it; it is still null if the
            // constructor throws, hence the null-conditional Close.
            SqlConnection con = null;

            List<Entities.ACGInputFile1Data> file1Data = new List<Entities.ACGInputFile1Data>();
            List<Entities.ACGInputFile2Data> file2Data = new List<Entities.ACGInputFile2Data>();
            List<Entities.ACGInputFile3Data> file3Data = new List<Entities.ACGInputFile3Data>();
            List<Entities.ACGInputFile4Data> file4Data = new List<Entities.ACGInputFile4Data>();

            // The context's connection string opens a separate ADO.NET connection, so this work
            // bypasses Entity Framework's own connection.
            string connection = Database.Connection.ConnectionString;
            try
            {
                con = new SqlConnection(connection); ;
                con.Open();
                SqlCommand command = new SqlCommand("API.CreateACGFileCombined", con);
                command.CommandType = CommandType.StoredProcedure;
                // The timeout is in seconds, so the procedure may run for up to five minutes
                // before the command fails.
                command.CommandTimeout = 300;

                // The whole list travels as a single parameter produced by the record wrapper,
                // instead of one call per detail row.
                command.Parameters.Add(new FullStreamingACGTriggerRecord(list).GetSQLParameter());

                // Position of the current result set, counted from 1. It is bumped after every
                // set, even an empty one, so an empty second set still leaves the third set mapped
                // to File3Data.
                int fileCount = 1;
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    // A do-while is needed because the reader starts on the first result set
                    // already; NextResult only moves to the second and later sets.
                    do
                    {
                        while (reader.Read())
                        {
                            switch (fileCount)
                            {
                                case 1:
                                    // Columns are read by ordinal, so the procedure's column order
                                    // must match this mapping. Each value goes through ToString
                                    // and then, for numbers, a Parse call. A NULL column becomes
                                    // an empty string, which string fields keep but which makes
                                    // int.Parse or decimal.Parse throw a FormatException. Both
                                    // Parse calls use the current culture.
                                    file1Data.Add(new Entities.ACGInputFile1Data
                                    {
                                        patient_id = (string)(reader[0]).ToString(),
                                        outpatient_visit_count = int.Parse((reader[1]).ToString()),
                                        sex = (string)(reader[2]).ToString(),
                                        age = int.Parse((reader[3]).ToString()),
                                        pharmacy_cost = decimal.Parse((reader[4]).ToString()),
                                        total_cost = decimal.Parse((reader[5]).ToString()),
                                        line_of_business = int.Parse((reader[6]).ToString()),
                                        pcp_id = (string)(reader[7]).ToString()
                                    }); 
                                    break;
                                case 2:
                                    // Service dates stay as the text ToString produces and are not
                                    // parsed, so their format is whatever the column value's
                                    // ToString yields.
                                    file2Data.Add(new Entities.ACGInputFile2Data
                                    {
                                        patient_id = (string)(reader[0]).ToString(),
                                        dx_version_1 = (string)(reader[1]).ToString(),
                                        dx_cd_1 = (string)(reader[2]).ToString(),
                                        cost = decimal.Parse((reader[3]).ToString()),
                                        service_place = (string)(reader[4]).ToString(),
                                        service_begin_date = (string)(reader[5]).ToString(),
                                        service_end_date = (string)(reader[6]).ToString(),
                                        revenue_code = int.Parse((reader[7]).ToString()),
                                        provider_id = int.Parse((reader[8]).ToString())
                                    });
                                    break;
                                case 3:
                                    // Same ordinal contract as the first set: seven columns, with
                                    // the cost as a decimal and the days supply and provider id as
                                    // integers.
                                    file3Data.Add(new Entities.ACGInputFile3Data
                                    {
                                        patient_id = (string)(reader[0]).ToString(),
                                        rx_fill_date = (string)(reader[1]).ToString(),
                                        rx_cd = (string)(reader[2]).ToString(),
                                        rx_code_type = (string)(reader[3]).ToString(),
                                        rx_cost = decimal.Parse((reader[4]).ToString()),
                                        rx_days_supply = int.Parse((reader[5]).ToString()),
                                        provider_id = int.Parse((reader[6]).ToString())
                                    }); 
                                    break;
                                case 4:
                                    // The lab result value must parse as a decimal, so a
                                    // non-numeric or NULL result in any row ends the whole read
                                    // with an exception.
                                    file4Data.Add(new Entities.ACGInputFile4Data
                                    {
                                        patient_id = (string)(reader[0]).ToString(),
                                        lab_date = (string)(reader[1]).ToString(),
                                        lab_code = (string)(reader[2]).ToString(),
                                        lab_code_type = (string)(reader[3]).ToString(),
                                        lab_result_value = decimal.Parse((reader[4]).ToString()),
                                        provider_id = int.Parse((reader[5]).ToString())
                                    }); 
                                    break;
                                default:
                                    break;
                            }
                        }
                        // The counter moves before NextResult advances the reader, so fileCount
                        // always equals the position of the set about to be read.
                        fileCount++;
                    } while (reader.NextResult());
                }
            }
            catch (Exception ex)
            {
                // Writes the message to the console and rethrows, so callers still see the failure
                // and get no partial ACGInputFileData.
                Console.WriteLine("Error: {0}", ex.Message);
                throw ex;
            }
            finally
            {
                // Runs on success and failure alike; the reader has already been disposed by its
                // using block by the time this runs.
                con?.Close();
            }

            Entities.ACGInputFileData ACGInputFileDataObj = new Entities.ACGInputFileData
            {
                File1Data = file1Data,
                File2Data = file2Data,
                File3Data = file3Data,
                File4Data = file4Data
            };

            return ACGInputFileDataObj;
        }

        /// <summary>
        /// Sends the whole patient list as one table-valued parameter to
        /// API.ACGImportPatientTempData. It returns 0 on success and 7 when the call throws.
        /// Failures are reported through this status rather than thrown, so callers must check the
        /// value it returns.
        /// </summary>
        public int InsertACGPatientTempData(List<ACGPatientTempDataModel> list)
        {
            int status = 0;

            SqlConnection con = null;

            DateTime startTime = DateTime.Now;
            try
            {
                startTime = DateTime.Now;

                con = new SqlConnection(Database.Connection.ConnectionString); ;
                con.Open();
                SqlCommand command = new SqlCommand("API.ACGImportPatientTempData", con);
				command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = 300;

                command.Parameters.Add(new FullStreamingACGPatientTempDataRecord(list).GetSQLParameter());

                Console.WriteLine("{0} -- Calling proc to read and import the data...", DateTime.Now);
                command.ExecuteNonQuery();
                // Elapsed time is the tick difference divided by 10,000,000, because one tick is
                // 100 nanoseconds; for example, 25,000,000 ticks prints as 2.5 seconds.
                Console.WriteLine("{0} -- Proc is done reading and importing the data via Streamed TVP ({1} Seconds))",
                    DateTime.Now,
                    (double)(DateTime.Now.Ticks - startTime.Ticks) / (double)10000000);
            }
            catch (Exception ex)
            {
                // The failure goes to both WriteDebugMessage and the console, and only the message
                // text is kept; the stack trace is not recorded.
                WriteDebugMessage(ex.Message);
                Console.WriteLine("Error: {0}", ex.Message);
                status = 7;
            }
            finally
            {
                con?.Close();
            }
            return status;
        }

		/// <summary>
		/// Runs the procedure without parameters and loads every returned row into memory at once.
		/// </summary>
		private List<ACGPatientTemp> GetACGPatientTempRecords()
        {
            // Get all patients
            return this.Database.SqlQuery<ACGPatientTemp>("EXEC [API].[GetACGPatientTempRecords]").ToList();
        }

        /// <summary>
        /// Inserts one patient's ACG results through API.CreateACGPatient. Model fields map to
        /// differently named procedure parameters; for example, resource_utilization_band feeds
        /// ComplexityScore and line_of_business feeds PracticeID.
        /// </summary>
        private void CreateACGPatientRecord(ACGPatientTemp model)
        {
            string spCommand = "[API].[CreateACGPatient]";
            try
            {
                // Parameters bind by the names in the SQL text, so each SqlParameter name must
                // match its placeholder exactly, including ImmunosuppessedPostTransplant as
                // spelled here.
                this.Database.ExecuteSqlCommand("EXEC " + spCommand + " @UID, @VisitNumber,@Gender,@Age,@AgeBand,@PracticeID,@ComplexityScore,@ChronicConditionNumber,@EDCCodes,@ActiveIngredientCount, @HospitalRiskScore, @MacularDegeneration, @Bipolar, @CCF, @Depression, @Diabetes, @Glaucoma, @HIV, @LipidMetabolismDisorder, @Hypertension, @Hypothyroidism,                        @ImmunosuppessedPostTransplant, @IHD, @Osteoporosis, @Parkinsons, @PersistentAsthma, @RheumatoidArthritis, @Schizophrenia, @Seizure, @COPD, @CRF, @LowBackPain",
                    new SqlParameter("UID", model.UID),
                    new SqlParameter("VisitNumber", model.outpatient_visit_count),
                    new SqlParameter("Gender", model.sex),
                    new SqlParameter("Age", model.age),
                    new SqlParameter("AgeBand", model.age_band),
                    new SqlParameter("PracticeID", model.line_of_business),
                    new SqlParameter("ComplexityScore", model.resource_utilization_band),
                    new SqlParameter("ChronicConditionNumber", model.chronic_condition_count),
                    new SqlParameter("EDCCodes", model.edc_codes),
                    new SqlParameter("ActiveIngredientCount", model.active_ingredient_count),
                    new SqlParameter("HospitalRiskScore", model.probability_ip_hosp),
                    new SqlParameter("MacularDegeneration", model.age_rel_macular_degeneration_condition),
                    new SqlParameter("Bipolar", model.bipolar_disorder_condition),
                    new SqlParameter("CCF", model.congestive_heart_failure_condition),
                    new SqlParameter("Depression", model.depression_condition),
                    new SqlParameter("Diabetes", model.diabetes_condition),
                    new SqlParameter("Glaucoma", model.glaucoma_condition),
                    new SqlParameter("HIV", model.human_immunodeficiency_virus_condition),
                    new SqlParameter("LipidMetabolismDisorder", model.disorders_of_lipid_metabolism_condition),
                    new SqlParameter("Hypertension", model.hypertension_condition),
                    new SqlParameter("Hypothyroidism", model.hypothyroidism_condition),
                    new SqlParameter("ImmunosuppessedPostTransplant", model.immuno_suppression_transplant_condition),
                    new SqlParameter("IHD", model.ischemic_heart_disease_condition),
                    new SqlParameter("Osteoporosis", model.osteoporosis_condition),
                    new SqlParameter("Parkinsons", model.parkinsons_disease_condition),
                    new SqlParameter("PersistentAsthma", model.persistent_asthma_condition),
                    new SqlParameter("RheumatoidArthritis", model.rheumatoid_arthritis_condition),
                    new SqlParameter("Schizophrenia", model.schizophrenia_condition),
                    new SqlParameter("Seizure", model.seizure_disorders_condition),
                    new SqlParameter("COPD", model.chronic_obstructive_pulmonary_disease_condition),
                    new SqlParameter("CRF", model.chronic_renal_failure_condition),
                    new SqlParameter("LowBackPain", model.low_back_pain_condition)
                );
            }
            catch (Exception ex)
            {
                // Wraps the failure in a plain Exception that carries the procedure name and the
                // original message only; the original exception is not attached as an inner
                // exception.
                throw new Exception("CreatePatientRecord: Error executing " + spCommand + ". Error was " + ex.Message);
            }
        }

		/// <summary>
		/// Processes the clinical data using streamed TableValued parameters
		/// </summary>
		/// <param name="practiceID"></param>
		/// <param name="medications"></param>
		/// <param name="visitReasons"></param>
		/// <param name="clinicalHistories"></param>
		/// <param name="errors"></param>
		private void ProcessACGTriggerPatientRecords(
			int practiceID,
			List<ExtractMedicationModel> medications,
			List<ExtractVisitReasonModel> visitReasons, 
			List<ExtractClinicalHistoryModel> clinicalHistories,
            List<string> errors)
		{
			// Collects patient ids from all three extract lists, then removes duplicates. For
			// example, medication ids 5 and 7, visit id 7 and history ids 9 and 5 reduce to the
			// three ids 5, 7 and 9.
			List<int> patientIDList = new List<int>();            

            patientIDList.AddRange(
                medications                    
                    .Select(x => x.PatientID)
                    .ToList());

            patientIDList.AddRange(
                visitReasons
                    .Select(x => x.PatientID)
                    .ToList());

            patientIDList.AddRange(
                clinicalHistories
                    .Select(x => x.PatientID)
                    .ToList());

            patientIDList = patientIDList
                .Distinct()
                .ToList();

            DateTime startTime = DateTime.Now;
            SqlConnection con = null;

			try
			{
				con = new SqlConnection(Database.Connection.ConnectionString);
				con.Open();
                SqlCommand command = new SqlCommand("API.CreateACGTriggerPatientRecords", con);
				command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = 300;

                // The practice id goes as a scalar parameter alongside the table-valued list of
                // distinct patient ids.
                command.Parameters.Add(new SqlParameter("PracticeID", practiceID));

                // An empty id list still reaches the procedure; nothing skips the call when all
                // three extracts are empty.
                command.Parameters.Add(new FullStreamingPatientIDRecord(patientIDList).GetSQLParameter());

                Console.WriteLine("{0} -- Calling proc to read and import the data...", DateTime.Now);
                command.ExecuteNonQuery();
                }
			catch (Exception ex)
			{
				// Failures are added to the caller's errors list instead of thrown, so the caller
				// must inspect that list to learn the call failed.
				errors.Add("ProcessACGTriggerPatientRecords: Error occurred - " + ex.Message);
			}
			finally
			{
				con?.Close();
			}
		}

        /// <summary>
        /// Update Alert Response
        /// </summary>
        /// <param name="id"></param>
        /// <param name="actionId"></param>
        /// <param name="comment"></param>
        public void UpdateAlertResponse(int id, int actionId, string comment)
        {
            ValidateParameter(id, "id", "Alert Response ID");
            ValidateParameter(actionId, "actionId", "Action");

            // A null comment is sent as DBNull.Value, because ADO.NET does not send a parameter
            // whose Value is null, which would leave @GPComment without an argument.
            Database.ExecuteSqlCommand(
                "EXEC [API].[UpdateAlertResponse] @ID, @ActionID, @GPComment",
                new SqlParameter("ID", id),
                new SqlParameter("ActionID", actionId),
                new SqlParameter("GPComment", (object)comment ?? DBNull.Value));
        }
        /// <summary>
        /// Create Report Resopnse
        /// </summary>
        /// <param name="model"></param>
        public void CreateReportResponse(ReportActionModel model)
        {
            ValidateParameter(model.ReportDataID, "ReportDataID", "Report Data ID");
            ValidateParameter(model.GPID, "GPID", "GP ID");
            ValidateParameter(model.ActionID, "ActionID", "Action ID");

            // Comment follows the same null-to-DBNull.Value rule; the other three values come
            // straight from the model once they have been checked.
            Database.ExecuteSqlCommand(
                "EXEC [API].[CreateReportResponse] @ReportDataID, @GPID, @ActionID, @Comment",
                new SqlParameter("ReportDataID", model.ReportDataID),
                new SqlParameter("GPID", model.GPID),
                new SqlParameter("ActionID", model.ActionID),
                new SqlParameter("Comment", (object)model.Comment ?? DBNull.Value));
        }

        /// <summary>
        /// Set GP URL Selected
        /// </summary>
        /// <param name="logId"></param>
        /// <param name="url"></param>
        public void SetGpUrlSelected(int logId, string url)
        {
            ValidateParameter(logId, "logId", "Transaction Log");
            ValidateParameter(url, "url", "URL");

            // This procedure lives in the Alerts schema rather than API, and the log id is sent as
            // @ID.
            Database.ExecuteSqlCommand(
                "EXEC [Alerts].[SetGPURLSelected] @ID, @URL",
                new SqlParameter("ID", logId),
                new SqlParameter("URL", url));
        }
        /// <summary>
        /// Mark Patient As Contacted
        /// </summary>
        /// <param name="patientContactId"></param>
        public void MarkPatientAsContacted(Guid patientContactId)
        {
            ValidateParameter(patientContactId, "patientContactId", "Patient Contact");

            // The GUID is passed straight through as the @PatientContactedUID value.
            Database.ExecuteSqlCommand(
                "EXEC [API].[MarkPatientAsContacted] @PatientContactedUID",
                new SqlParameter("PatientContactedUID", patientContactId));
        }
        /// <summary>
        /// Get medication alert.
        /// </summary>
        /// <param name="eid"></param>
        /// <param name="practiceId"></param>
        /// <returns></returns>
        public List<MedicationAlert> GetMedicationAlert(string eid, int practiceId, int drugNumber, int gpid)
        {
            // The EID is checked inline, so both null and empty strings raise an
            // ArgumentOutOfRangeException before any other argument is checked.
            if (String.IsNullOrEmpty(eid))
            {
                throw new ArgumentOutOfRangeException("EID", eid, "Value was not supplied for " + eid + ".");
            }

            ValidateParameter(practiceId, "practiceId", "Practice");

            ValidateParameter(drugNumber, "drugNumber", "Drug Number");
            ValidateParameter(gpid, "gpid", "GPID");

            // The text omits EXEC. SQL Server still runs the procedure because its name is the
            // first statement of the batch. ToList runs the query here and returns every alert
            // row.
            return Database.SqlQuery<MedicationAlert>(
                "[API].[GetMedicationAlert] @EID, @PracticeID, @DrugNumber, @GPID",
                new SqlParameter("EID", eid),
                new SqlParameter("PracticeID", practiceId),
                new SqlParameter("DrugNumber", drugNumber),
                new SqlParameter("GPID", gpid)).ToList();
        }

        public PracticeExtractionInformationModel GetPracticeLastExtractionDate(int practiceID)
        {
            string spCommand = "[API].[GetPracticeLastExtractDate]";
            try
            {
                // Only LastRun is copied from the procedure's first row into the returned model;
                // when the procedure returns no rows, the method returns null.
                PracticeExtractInformation obj = this.Database.SqlQuery<PracticeExtractInformation>("EXEC " + spCommand + " @PracticeID", 
                    new SqlParameter("PracticeID", practiceID)).FirstOrDefault();
                if (obj != null)
                {
                    return new PracticeExtractionInformationModel {LastRun = obj.LastRun};
                }

                return null;
            }
            catch (Exception ex)
            {
                // Any failure, including one while reading the row, is rethrown as a new Exception
                // that holds only the message text.
                throw new Exception("GetPHNDetails: Error executing " + spCommand + ". Error was " + ex.Message);
            }
        }
        public PracticeStatusModel GetPracticeStatus(int practiceID)
        {
            string spCommand = "[API].[GetPracticeStatus]";
            try
            {
                // FirstOrDefault runs the query inside the try, so database errors reach the catch
                // below; no matching row yields null.
                return this.Database.SqlQuery<PracticeStatusModel>("EXEC " + spCommand + " @PracticeID",
                    new SqlParameter("PracticeID", practiceID)).FirstOrDefault();
            }
            catch (Exception ex)
            {
                throw new Exception("GetPHNDetails: Error executing " + spCommand + ". Error was " + ex.Message);
            }
        }
        public List<ThirdPartySoftwareDetailModel> GetThirdPartySoftwareDetailsByComponent(int componentID)
        {
            string spCommand = "[API].[GetThirdPartySoftwareByComponent]";
            try
            {
                // ToList forces execution inside the try, so errors are wrapped here; a component
                // with no software rows gives an empty list.
                return this.Database.SqlQuery<ThirdPartySoftwareDetailModel>("EXEC " + spCommand + " @ComponentID",
                    new SqlParameter("ComponentID", componentID)).ToList();
            }
            catch (Exception ex)
            {
                throw new Exception("GetThirdPartySoftwareDetailsByComponent: Error executing " + spCommand + ". Error was " + ex.Message);
            }
        }

        public LicenseDetailModel GetLicenseDetail(int id)
        {
            string spCommand = "[API].[GetLicenseDetail]";
            try
            {
                // Returns null when no licence row comes back for the id.
                return this.Database.SqlQuery<LicenseDetailModel>("EXEC " + spCommand + " @ID",
                    new SqlParameter("ID", id)).FirstOrDefault();
            }
            catch (Exception ex)
            {
                throw new Exception("GetLicenseDetail: Error executing " + spCommand + ". Error was " + ex.Message);
            }
        }

		/// <summary>
		/// Passes the name ApiContext to the base class. The null initializer stops Entity
		/// Framework from creating or checking the database schema for this context, so the
		/// database is used exactly as it stands.
		/// </summary>
		public ApiContext()
			: base("ApiContext")
		{
			Database.SetInitializer<ApiContext>(null);
		}

		/// <summary>
		/// GP Actions.
		/// </summary>
		public DbQuery<GPAction> GPActions { get { return Set<GPAction>().AsNoTracking(); } }

		/// <summary>
		/// PHNs.
		/// </summary>
		public DbQuery<Phn> Phns { get { return Set<Phn>().AsNoTracking(); } }

		/// <summary>
		/// Practices.
		/// </summary>
		public DbQuery<PracticeInformation> Practices { get { return Set<PracticeInformation>().AsNoTracking(); } }

		/// <summary>
		/// Get patient sharing information.
		/// </summary>
		/// <param name="practiceId"></param>
		/// <param name="eid"></param>
		/// <returns></returns>
		public PatientSharingDetailModel GetPatientSharingDetail(int practiceId, string eid)
		{
			ValidateParameter(practiceId, "practiceId", "PracticeID");
			ValidateParameter(eid, "eid", "EID");

			// Returns the first row the procedure yields, or null when it yields none.
			return Database.SqlQuery<PatientSharingDetailModel>(
				"EXEC [API].[GetPatientSharingDetail] @EID, @PracticeID",
				new SqlParameter("EID", eid),
				new SqlParameter("PracticeID", practiceId)).FirstOrDefault();
		}

		/// <summary>
		/// Report frequencies.
		/// </summary>
		public DbQuery<ReportFrequency> ReportFrequencies { get { return Set<ReportFrequency>().AsNoTracking(); } }

		/// <summary>
		/// Removing the one-to-many cascade delete convention keeps required relationships from
		/// getting ON DELETE CASCADE. The five registrations put these types in the model so that
		/// Set&lt;T&gt; and the query properties can reach them.
		/// </summary>
		protected override void OnModelCreating(DbModelBuilder modelBuilder)
		{
			base.OnModelCreating(modelBuilder);

			modelBuilder.Conventions.Remove<OneToManyCascadeDeleteConvention>();

            modelBuilder.Entity<GPAction>();
            modelBuilder.Entity<MedicationAlert>();
            modelBuilder.Entity<Phn>();
            modelBuilder.Entity<PracticeInformation>();
            modelBuilder.Entity<ReportFrequency>();

            // Every property carrying a UnicodeAttribute gets its column's Unicode setting from
            // that attribute. Properties without the attribute return null from Having and keep
            // the default.
            modelBuilder
                .Properties()
                .Having(x => x.GetCustomAttributes(false).OfType<UnicodeAttribute>().FirstOrDefault())
                .Configure((config, attribute) => config.IsUnicode(attribute.Unicode));
        }

        /// <summary>
        /// Returns a new context on each call; the caller owns it and is responsible for disposing
        /// it.
        /// </summary>
        public static ApiContext Create()
        {
            return new ApiContext();
        }

        /// <summary>
        /// Create an HL7 message.
        /// </summary>
        /// <param name="patientId"></param>
        /// <param name="practiceId"></param>
        /// <param name="addressee"></param>
        /// <param name="comment"></param>
        public Hl7Message CreateHL7Message(int patientId, int practiceId, string addressee, string comment)
        {
            ValidateParameter(patientId, "patientId", "Patient");
            ValidateParameter(practiceId, "practiceId", "Practice");
            ValidateParameter(addressee, "addressee", "Addressee");
            ValidateParameter(comment, "comment", "Comment");

            // The SqlParameter objects are listed in a different order from the placeholders,
            // which works because they bind by name, not by position. Returns the first row, or
            // null.
            return Database.SqlQuery<Hl7Message>(
                "EXEC [Alerts].[CreateHL7Message] @PracticeID, @PatientID, @Addressee, @Comment",
                new SqlParameter("PatientID", patientId),
                new SqlParameter("PracticeID", practiceId),
                new SqlParameter("Addressee", addressee),
                new SqlParameter("Comment", comment)).FirstOrDefault();
        }

		/// <summary>
		/// Create a new practice report.
		/// </summary>
		/// <param name="practiceId"></param>
		/// <param name="reportId"></param>
		/// <param name="frequencyId"></param>
		public void CreatePracticeReport(int practiceId, int reportId, int frequencyId)
		{
			ValidateParameter(practiceId, "practiceId", "Practice");
			ValidateParameter(reportId, "reportId", "Report");
			ValidateParameter(frequencyId, "frequencyId", "Report Frequency");

			// A Reports schema procedure stores the practice, report and frequency link.
			Database.ExecuteSqlCommand(
				"EXEC [Reports].[CreatePracticeReport] @PracticeID, @ReportID, @ReportFrequencyID",
				new SqlParameter("PracticeID", practiceId),
				new SqlParameter("ReportID", reportId),
				new SqlParameter("ReportFrequencyID", frequencyId));
		}

        /// <summary>
        /// Runs one query per group id and skips ids that return no row, so the result can be
        /// shorter than the input. A repeated id is queried and added each time it appears, and an
        /// empty input list gives an empty result.
        /// </summary>
        public List<PracticeDetailModel> GetPracticeTokensForPracticeGroupIDs(List<Guid> practiceGroupIDs)
        {
            List<PracticeDetailModel> results = new List<PracticeDetailModel>();

            foreach (Guid practiceGroupID in practiceGroupIDs)
            {
                PracticeDetailModel item = GetPracticeTokensForPracticeGroupID(practiceGroupID);
                if (item != null) results.Add(item);
            }

            return results;
        }
        private PracticeDetailModel GetPracticeTokensForPracticeGroupID(Guid practiceGroupID)
        {
            ValidateParameter(practiceGroupID, "practiceGroupID", "PracticeGroupID");

            // Looks up one group GUID through a PS schema procedure and keeps only the first row,
            // or null.
            return Database.SqlQuery<PracticeDetailModel>(
                "EXEC [PS].[GetPracticeDetailsForADGUID] @ADGuid",
                new SqlParameter("ADGuid", practiceGroupID)).FirstOrDefault();

        }

        /// <summary>
        /// Delete a practice report.
        /// </summary>
        /// <param name="practiceId"></param>
        /// <param name="reportId"></param>
        public void DeletePracticeReport(int practiceId, int reportId)
        {
            ValidateParameter(practiceId, "practiceId", "Practice");
            ValidateParameter(reportId, "reportId", "Report");

            // Takes no frequency; the practice and report ids are the only values the Reports
            // procedure receives.
            Database.ExecuteSqlCommand(
                "EXEC [Reports].[DeletePracticeReport] @PracticeID, @ReportID",
                new SqlParameter("PracticeID", practiceId),
                new SqlParameter("ReportID", reportId));
        }

        public List<AlertExclusion> GetAlertExclusions(int practiceID, int practitionerID)
        {
            ValidateParameter(practiceID, "practiceID", "PracticeID");
            ValidateParameter(practitionerID, "practitionerID", "PractitionerID");

            // The practitioner id is sent as @GPID; ToList returns all exclusions, or an empty
            // list when there are none.
            return Database.SqlQuery<AlertExclusion>(
                "EXEC [API].[GetAlertExclusions] @PracticeID, @GPID",
                new SqlParameter("PracticeID", practiceID),
                new SqlParameter("GPID", practitionerID)).ToList();
        }

    }

}
