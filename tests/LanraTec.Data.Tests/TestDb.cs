// Mono's configuration reader is not safe for a first read from several threads at once, and the
// tests share one database and one queue: the test classes run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace LanraTec.Data.Tests
{
    using System;
    using System.Configuration;
    using System.Data.SqlClient;
    using LanraTec.Data.AutoMapper;

    /// <summary>
    /// Test data through the SQL Server stand-in: rows the tests put in, values they read back.
    /// </summary>
    public static class TestDb
    {
        private static readonly object registerLock = new object();
        private static bool registered;
        private static int next = Environment.TickCount & 0xFFFFF;

        static TestDb()
        {
            // Under Mono, HttpUtility's first use outside the default AppDomain (xunit's) reads the
            // web configuration and loses App.config; an encoder set beforehand keeps it.
            System.Web.Util.HttpEncoder.Current = new System.Web.Util.HttpEncoder();
        }

        public static string Api => ConfigurationManager.ConnectionStrings["ApiContext"].ConnectionString;
        public static string BestPractice => ConfigurationManager.ConnectionStrings["BestPractice"].ConnectionString;
        public static string MedicalDirector => ConfigurationManager.ConnectionStrings["MedicalDirector"].ConnectionString;

        /// <summary>A number no other test of this run has taken, for ids and names.</summary>
        public static int Unique() => System.Threading.Interlocked.Increment(ref next);

        /// <summary>Registers the maps once, as a caller does at start.</summary>
        public static void RegisterMaps()
        {
            lock (registerLock)
            {
                if (!registered)
                {
                    AutoMapperConfig.Register();
                    registered = true;
                }
            }
        }

        public static int Execute(string connection, string sql, params object[] values)
        {
            using (var con = new SqlConnection(connection))
            using (var command = Command(con, sql, values))
            {
                con.Open();
                return command.ExecuteNonQuery();
            }
        }

        public static object Scalar(string connection, string sql, params object[] values)
        {
            using (var con = new SqlConnection(connection))
            using (var command = Command(con, sql, values))
            {
                con.Open();
                return command.ExecuteScalar();
            }
        }

        /// <summary>Values bind to @p0, @p1, … in the SQL text.</summary>
        private static SqlCommand Command(SqlConnection con, string sql, object[] values)
        {
            var command = new SqlCommand(sql, con);
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            }
            return command;
        }
    }
}
