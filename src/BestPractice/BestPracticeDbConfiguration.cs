/*
 * Registers a connection interceptor with Entity Framework 6 through a code-based configuration,
 * so it applies to contexts that use this configuration.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure.Interception;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;

namespace LanraTec.Data.BestPractice
{
    /// <summary>
    /// A DbConfiguration subclass that Entity Framework 6 can pick up as the code-based
    /// configuration for the application's contexts.
    /// </summary>
    public class BestPracticeDbConfiguration : DbConfiguration
    {
        public BestPracticeDbConfiguration()
        {
            // Adds one interceptor instance, which is then shared by every connection these
            // contexts open.
            AddInterceptor(new BestPracticeDbConnectionInterceptor());            
        }
    }
}
