using System;
using System.Data.Entity;
using System.Data.Entity.Core;
using LanraTec.Data.BestPractice;
using LanraTec.Data.MedicalDirector;

namespace LanraTec.Data.PracticeSoftware
{
    /// <summary>
    /// Provides access to source practice software.
    /// </summary>
    public abstract class PracticeSoftwareContext : BaseDbContext
    {
        /// <summary>
        /// Creates a new instance of the <see cref="PracticeSoftwareContext"/> source data context.
        /// </summary>
        /// <param name="nameOrConnectionString">The connection string or name of a connection string specified in the app.config or web.config.</param>
        protected PracticeSoftwareContext(string nameOrConnectionString) : base(nameOrConnectionString)
        {
        }

        /// <summary>
        /// Creates a new practice software database context to use for accessing data in the source database.
        /// </summary>
        /// <param name="package">The practice software package name.</param>
        /// <param name="connection">The database connection string to use.</param>
        /// <returns>An instantiated practise software database context.</returns>
        public static IPracticeSoftwareContext Create(string package, string connection)
        {
            // The connection is checked before the package so a missing connection is reported
            // even when the package is also missing.
            if (String.IsNullOrEmpty(connection))
            {
                throw new ArgumentNullException("connection", "Practice software database connection has not been configured.");
            }

            // Matching is case-insensitive and a null package is treated as empty, so "Best
            // Practice" and "BEST PRACTICE" select the same context.
            switch ((package ?? String.Empty).ToLowerInvariant())
            {
                case "best practice":
                    return new BestPracticeContext(connection);

                case "medical director":
                    return new MedicalDirectorContext(connection);

                default:
                    // Only an empty or null package gets ArgumentNullException; any other
                    // unmatched name falls through to NotSupportedException below.
                    if (String.IsNullOrEmpty(package))
                    {
                        throw new ArgumentNullException("package", "Practice software package has not been configured.");
                    }
                    break;
            }

            throw new NotSupportedException("Practice software package \"" + package + "\" is not supported.");
        }
    }
}
