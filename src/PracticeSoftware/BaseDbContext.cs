using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.Entity;
using System.Data.Entity.Core;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.IO;
using System.Threading;
using System.Text;
using System.Threading.Tasks;
using System.Linq;
using System.Reflection;
using LanraTec.Data.Attributes;
using LanraTec.Models.Api;
using LanraTec.Models.Data;
using LanraTec.Models.Extraction;
using LanraTec.Models.Enumerations;

namespace LanraTec.Data.PracticeSoftware
{
    /// <summary>
    /// Provides access to source practice software.
    /// </summary>
    public abstract class BaseDbContext : DbContext
    {
        /// <summary>
        /// Creates a new instance of the <see cref="BaseDbContext"/> source data context.
        /// </summary>
        /// <param name="nameOrConnectionString">The connection string or name of a connection string specified in the app.config or web.config.</param>
        protected BaseDbContext(string nameOrConnectionString) : base(nameOrConnectionString)
        {
            // The base constructor has already run with this value by the time the check executes,
            // so an empty value may fail inside the base constructor before this message is
            // reached.
            if (String.IsNullOrEmpty(nameOrConnectionString))
            {
                throw new ArgumentNullException("nameOrConnectionString", "Database connection has not been configured.");
            }

            // Proxy creation and lazy loading are off, so entities are plain objects and related
            // data is never fetched implicitly against the source database.
            Configuration.ProxyCreationEnabled = false;
            Configuration.LazyLoadingEnabled = false;
        }

        /// <summary>
        /// Properly encodes data fields for the delimited extraction file format.
        /// Encloses field data with double quotes, and escapes embedded double quotes
        /// and any additional illegal characters.
        /// </summary>
        /// <param name="data">The data field to format.</param>
        /// <returns>The properly encoded and escaped string to output in the extracted file.</returns>
        protected static string DataToString(object data)
        {
            // Escape quotes by doubling and strip any newline formatting from the data, before
            // quoting it to support inclusion of commas and new lines in the output.
            string value = data.ToString().Replace("\"", "\"\"").Replace("\r", String.Empty).Replace("\n", String.Empty);
            // A value such as say "hi" with an embedded newline becomes "say ""hi""" on one line,
            // so each row stays on one output line.
            return "\"" + value + "\"";
        }

        /// <summary>
        /// Executes a query against the source practice software and returns the results as an in-memory CSV data stream.
        /// </summary>
        /// <param name="sql">The SQL query to execute.</param>
        /// <param name="separator">The optional field seperator to use.</param>
        /// <param name="timeout">The optional query timeout in seconds.</param>
        /// <returns>The CSV data resulting from the database query.</returns>
        public MemoryStream ExecuteQueryToCsv(string sql, string separator = "\t", int timeout = 30)
        {
            // Both the query and the separator must be non-empty, otherwise
            // ArgumentOutOfRangeException is thrown before any connection is touched.
            ValidateParameter(sql, "sql", "SQL query");
            ValidateParameter(separator, "separator", "separator");

            // Declared outside the try so the catch block can still reach the command to cancel it
            // after a timeout.
            IDbCommand command = null;
            try
            {
                command = Database.Connection.CreateCommand();
                command.CommandText = sql;
                command.CommandTimeout = timeout;
                command.CommandType = CommandType.Text;
                // The connection is opened only when closed or broken, so a connection already
                // opened by the context is reused rather than reopened.
                if (command.Connection.State == ConnectionState.Broken || command.Connection.State == ConnectionState.Closed)
                {
                    command.Connection.Open();
                }
                // Disposing the reader happens after the return value is built, so the stream
                // returned is fully written before the reader closes.
                using (IDataReader reader = command.ExecuteReader())
                {
                    // Read the column names from the query results and output header
                    var columns = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList();
                    var output = new MemoryStream();
                    // The final true leaves the MemoryStream open when the writer is disposed, so
                    // the caller still gets a readable stream; the writer's dispose also flushes
                    // the buffered 1024-byte chunks into it.
                    using (StreamWriter writer = new StreamWriter(output, Encoding.UTF8, 1024, true))
                    {
                        // The header row is written unquoted, while every data field below passes
                        // through DataToString and is quoted.
                        writer.WriteLine(String.Join(separator, columns));

                        // Read each row
                        while (reader.Read())
                        {
                            // Read each field and output row
                            var fields = Enumerable.Range(0, columns.Count).Select(index => reader.GetValue(index)).Select(DataToString).ToList();
                            // For a query with no rows only the header line is written, so the
                            // result is never empty.
                            writer.WriteLine(String.Join(separator, fields));
                        }
                        // The connection is closed here on success, and in the finally block below
                        // on an exception.
                        command.Connection.Close();
                    }
                    // The stream position is left at the end of the written data, so callers must
                    // seek to zero before reading.
                    return output;
                }
            }
            catch (SqlException se)
            {
                // Attempt to cancel the query operation if it times out.
                if (se.Number == -2 && command != null)
                {
                    try
                    {
                        // Cancel failures are swallowed so the original timeout exception is the
                        // one rethrown.
                        command.Cancel();
                    }
                    catch
                    {
                    }
                }
                // Bare throw keeps the original stack trace of the SqlException.
                throw;
            }
            finally
            {
                command?.Connection.Close();
                command?.Dispose();
            }
        }

        /// <summary>
        /// Executes a query against the source practice software and returns the results as a list of extraction entity models.
        /// </summary>
        /// <param name="extractionTable">The extraction entity type to materialise.</param>
        /// <param name="sql">The SQL query to execute.</param>
        /// <param name="timeout">The optional query timeout in seconds.</param>
        /// <returns>The extraction entity models resulting from the database query.</returns>
        public List<ExtractEntityBaseModel> ExecuteQueryToModel(ExtractionTable extractionTable, string sql, int timeout = 30)
        {
            // The enum value must be greater than zero, so a zero or negative table value is
            // rejected.
            ValidateParameter((int)extractionTable, "extractionTable", "ExtractionTable");
            ValidateParameter(sql, "sql", "SQL query");
            Database.CommandTimeout = timeout;

            // An enum value with no matching case falls through the switch and yields an empty
            // list rather than an error.
            var materialisedResults = new List<ExtractEntityBaseModel>();
            switch (extractionTable)
            {
                case ExtractionTable.AllergicReaction:
                    // Column names returned by the SQL must match the model property names for
                    // SqlQuery to populate them; unmatched columns are ignored.
                    var allergicReactions = Database.SqlQuery<ExtractAllergicReactionModel>(sql).ToList();
                    materialisedResults.AddRange(allergicReactions);
                    break;

                case ExtractionTable.AppointmentDate:
                    var appointmentDates = Database.SqlQuery<ExtractAppointmentDateModel>(sql).ToList();
                    materialisedResults.AddRange(appointmentDates);
                    break;

                case ExtractionTable.ClinicalHistory:
                    var clinicalHistories = Database.SqlQuery<ExtractClinicalHistoryModel>(sql).ToList();
                    materialisedResults.AddRange(clinicalHistories);
                    break;

                case ExtractionTable.Consultation:
                    var consultations = Database.SqlQuery<ExtractConsultationModel>(sql).ToList();
                    materialisedResults.AddRange(consultations);
                    break;

                case ExtractionTable.Document:
                    var documents = Database.SqlQuery<ExtractDocumentModel>(sql).ToList();
                    materialisedResults.AddRange(documents);
                    break;

                case ExtractionTable.Immunisation:
                    var immunisations = Database.SqlQuery<ExtractImmunisationModel>(sql).ToList();
                    materialisedResults.AddRange(immunisations);
                    break;

                case ExtractionTable.MbsBilled:
                    var mbsBilled = Database.SqlQuery<ExtractMBSBilledRecordModel>(sql).ToList();
                    materialisedResults.AddRange(mbsBilled);
                    break;

                case ExtractionTable.Medication:
                    var medications = Database.SqlQuery<ExtractMedicationModel>(sql).ToList();
                    materialisedResults.AddRange(medications);
                    break;

                case ExtractionTable.Observation:
                    var observations = Database.SqlQuery<ExtractObservationModel>(sql).ToList();
                    materialisedResults.AddRange(observations);
                    break;

                case ExtractionTable.PathologyRequest:
                    var pathologyRequests = Database.SqlQuery<ExtractPathologyRequestModel>(sql).ToList();
                    materialisedResults.AddRange(pathologyRequests);
                    break;

                case ExtractionTable.PathologyResult:
                    var pathologyResults = Database.SqlQuery<ExtractPathologyResultModel>(sql).ToList();
                    materialisedResults.AddRange(pathologyResults);
                    break;

                case ExtractionTable.Patient:
                    var patients = Database.SqlQuery<ExtractPatientModel>(sql).ToList();
                    materialisedResults.AddRange(patients);
                    break;

                case ExtractionTable.Lifestyle:
                    var lifestyles = Database.SqlQuery<ExtractPatientLifestyleModel>(sql).ToList();
                    materialisedResults.AddRange(lifestyles);
                    break;

                case ExtractionTable.Visit:
                    var visits = Database.SqlQuery<ExtractPatientVisitModel>(sql).ToList();
                    materialisedResults.AddRange(visits);
                    break;

                case ExtractionTable.Pregnancy:
                    var pregnancies = Database.SqlQuery<ExtractPregnancyModel>(sql).ToList();
                    materialisedResults.AddRange(pregnancies);
                    break;

                case ExtractionTable.Prescription:
                    var prescriptions = Database.SqlQuery<ExtractPrescriptionModel>(sql).ToList();
                    materialisedResults.AddRange(prescriptions);
                    break;

                case ExtractionTable.Staff:
                    var staff = Database.SqlQuery<ExtractStaffModel>(sql).ToList();
                    materialisedResults.AddRange(staff);
                    break;

                case ExtractionTable.VisitReason:
                    var visitReasons = Database.SqlQuery<ExtractVisitReasonModel>(sql).ToList();
                    materialisedResults.AddRange(visitReasons);
                    break;

                case ExtractionTable.PapSmear:
                    var papSmears = Database.SqlQuery<ExtractPapSmearModel>(sql).ToList();
                    materialisedResults.AddRange(papSmears);
                    break;

                case ExtractionTable.Birth:
                    var births = Database.SqlQuery<ExtractBirthModel>(sql).ToList();
                    materialisedResults.AddRange(births);
                    break;
            }

            return materialisedResults;
        }

        /// <summary>
        /// Returns the first integer of the result, or 0 when the query returns no rows, within the
        /// given timeout in seconds.
        /// </summary>
        public int ExecuteScalarQuery(ExtractionTable extractionTable, string sql, int _commandtimeout)
        {
            ValidateParameter((int)extractionTable, "extractionTable", "ExtractionTable");
            ValidateParameter(sql, "sql", "SQL query");
            Database.CommandTimeout = _commandtimeout;

            // The extraction table is validated but not used to shape the query.
            int count = Database.SqlQuery<int>(sql).FirstOrDefault();
            return count;
        }

        /// <summary>
        /// This method is called when the model for a derived context has been initialised,
        /// but before the model has been locked down and used to initialise the context.
        /// The default implementation of this method does nothing, but it can be overridden
        /// in a derived class such that the model can be further configured before it is
        /// locked down.
        /// </summary>
        /// <param name="modelBuilder">The builder that defines the model for the context being created.</param>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            // Cascade delete is removed by convention, matching the read-only use of the source
            // database.
            modelBuilder.Conventions.Remove<OneToManyCascadeDeleteConvention>();

            // Any property carrying a Unicode attribute is mapped with that attribute's Unicode
            // setting, affecting whether parameters are sent as Unicode or non-Unicode strings.
            modelBuilder.Properties().Having(x => x.GetCustomAttributes(false).OfType<UnicodeAttribute>().FirstOrDefault()).Configure((config, attribute) =>
            {
                config.IsUnicode(attribute.Unicode);
            });
        }

        #region Not Supported

        /// <summary>
        /// Marked obsolete as an error so calls fail at compile time; the throw covers calls made
        /// through the base DbContext type.
        /// </summary>
        [Obsolete("The database is read only. Changes cannot be saved directly to the database.", true)]
        public override int SaveChanges()
        {
            throw new InvalidOperationException("The database is read only. Changes cannot be saved directly to the database.");
        }

        [Obsolete("The database is read only. Changes cannot be saved directly to the database.", true)]
        public override Task<int> SaveChangesAsync()
        {
            throw new InvalidOperationException("The database is read only. Changes cannot be saved directly to the database.");
        }

        [Obsolete("The database is read only. Changes cannot be saved directly to the database.", true)]
        public override Task<int> SaveChangesAsync(CancellationToken cancellationToken)
        {
            throw new InvalidOperationException("The database is read only. Changes cannot be saved directly to the database.");
        }

        #endregion Not Supported

        #region Exceptions

        protected static void ValidateParameter(int value, string parameter, string name)
        {
            // Only strictly positive values pass, so enums used here must not have a valid member
            // at zero.
            if (value > 0)
            {
                return;
            }

            throw new ArgumentOutOfRangeException(parameter, value, "Value was not supplied for " + name + ".");
        }

        protected static void ValidateParameter(string value, string parameter, string name, int? maxLength = null)
        {
            if (String.IsNullOrEmpty(value))
            {
                throw new ArgumentOutOfRangeException(parameter, value, "Text was not supplied for " + name + ".");
            }

            // A null maxLength means no length limit; a length equal to the limit is accepted.
            if (!maxLength.HasValue || value.Length <= maxLength)
            {
                return;
            }
            throw new ArgumentOutOfRangeException(parameter, value, String.Format("{0} text is too long. Use a maximum of {1} characters.", name, maxLength));
        }

        protected static void ValidateParameter(Guid value, string parameter, string name)
        {
            // An empty Guid is treated as not supplied.
            if (value != Guid.Empty)
            {
                return;
            }

            throw new ArgumentOutOfRangeException(parameter, value, "Value was not supplied for " + name + ".");
        }

        #endregion Exceptions
    }
}
