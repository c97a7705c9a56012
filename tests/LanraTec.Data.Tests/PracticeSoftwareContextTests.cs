/*
 * Tests for PracticeSoftwareContext.Create, which picks a context class from a package name and a
 * connection. It matches package names without regard to case, checks the connection before the
 * package, and refuses names it does not know.
 */
namespace LanraTec.Data.Tests
{
    using System;
    using LanraTec.Data.BestPractice;
    using LanraTec.Data.MedicalDirector;
    using LanraTec.Data.PracticeSoftware;
    using Xunit;

    public class PracticeSoftwareContextTests
    {
        [Fact]
        public void CreateOpensTheContextOfThePackageWhateverItsCase()
        {
            // The mixed-case and upper-case names both resolve, so the package name is matched
            // without regard to case.
            using (var context = PracticeSoftwareContext.Create("Best Practice", TestDb.BestPractice))
            {
                Assert.IsType<BestPracticeContext>(context);
            }
            using (var context = PracticeSoftwareContext.Create("MEDICAL DIRECTOR", TestDb.MedicalDirector))
            {
                Assert.IsType<MedicalDirectorContext>(context);
            }
        }

        [Fact]
        public void CreateRefusesAMissingConnectionBeforeAMissingPackage()
        {
            // Both arguments are bad here, and the error names connection, so the connection is
            // checked first; an empty connection string counts as missing.
            var error = Assert.Throws<ArgumentNullException>(() => PracticeSoftwareContext.Create(null, ""));
            Assert.Equal("connection", error.ParamName);
            // An empty package name is treated as missing, like null.
            error = Assert.Throws<ArgumentNullException>(() => PracticeSoftwareContext.Create("", TestDb.BestPractice));
            Assert.Equal("package", error.ParamName);
        }

        [Fact]
        public void CreateRefusesAnUnknownPackage()
        {
            var error = Assert.Throws<NotSupportedException>(() => PracticeSoftwareContext.Create("zedmed", TestDb.BestPractice));
            // The message quotes the unknown package name.
            Assert.Contains("\"zedmed\"", error.Message);
        }
    }
}
