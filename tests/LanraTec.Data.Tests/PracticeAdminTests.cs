/*
 * Integration tests for practice and PHN administration through ApiContext. They cover creating,
 * reading and updating practices, tokens and AD groups, SFTP status, lookup lists, config and
 * feedback, third-party software licences, report frequencies and GP actions. The constructor
 * calls TestDb.RegisterMaps before each test runs. Private helpers seed PHNs, post codes and
 * groups with direct SQL and read their IDs back by a unique name, while NewPractice goes through
 * CreatePractice, so the create path is exercised wherever it is used. Assertions read results
 * both through the API and straight from the tables with TestDb.Scalar.
 */
namespace LanraTec.Data.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using LanraTec.Data.Api;
    using LanraTec.Models.Api;
    using LanraTec.Models.Enumerations;
    using Xunit;

    /// <summary>
    /// Job 10: practice and PHN administration (practices, tokens, AD group, SFTP status, groups,
    /// package names, PHNs, post codes, job titles, config, feedback, third-party software, licence
    /// detail, report frequency, the GP action and report frequency queries).
    /// </summary>
    public class PracticeAdminTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this registration runs before every test's
        /// ApiContext calls.
        /// </summary>
        public PracticeAdminTests()
        {
            TestDb.RegisterMaps();
        }

        /// <summary>
        /// The package name follows PracticeSoftwareID. Here 2 reads as "medical director" and,
        /// after UpdatePractice changes it to 1, as "best practice". The same round trip checks
        /// that a null PracticeGroupID can later be set to a real group.
        /// </summary>
        [Fact]
        public void PracticeIsCreatedReadByIdNameAndAbbreviationAndUpdated()
        {
            using (var api = new ApiContext())
            {
                int phnId = NewPhn(out _);
                string code;
                int postCodeId = NewPostCode(out code);
                string name = "Practice " + TestDb.Unique();
                string abbreviation = "P" + TestDb.Unique();

                int id = api.CreatePractice(new CreatePracticeModel
                {
                    PracticeName = name, Abbreviation = abbreviation, PHNID = phnId,
                    PracticeSoftwareID = 2, PracticeGroupID = null, PostCodeID = postCodeId
                }).Value;

                var read = api.GetPractice(id);
                Assert.Equal(name, read.Name);
                Assert.Equal(abbreviation, read.Abbreviation);
                Assert.Equal(phnId, read.PHNId);
                Assert.Equal("medical director", read.Package);
                Assert.Null(read.PracticeGroupID);
                Assert.Equal(code, read.PostCode);
                // The name and abbreviation lookups must resolve to the same practice that was
                // read by ID.
                Assert.Equal(id, api.GetPracticeByName(name).Id);
                Assert.Equal(name, api.GetPracticeByAbbreviation(abbreviation).Name);

                int groupId = NewGroup(out _);
                read.Name = name + " v2";
                read.PracticeSoftwareID = 1;
                read.PracticeGroupID = groupId;
                api.UpdatePractice(read);

                var updated = api.GetPractice(id);
                Assert.Equal(name + " v2", updated.Name);
                Assert.Equal("best practice", updated.Package);
                Assert.Equal(groupId, updated.PracticeGroupID);
            }
        }

        /// <summary>
        /// The AD group is stored from a Guid but read back as the string GraphId, hence the
        /// Guid.Parse before comparing.
        /// </summary>
        [Fact]
        public void TokenAndAdGroupAreStoredAndThePracticeIsFoundByItsAdGroup()
        {
            using (var api = new ApiContext())
            {
                int id = NewPractice(api, NewPhn(out _), "Practice " + TestDb.Unique());
                var group = Guid.NewGuid();
                string token = "token-" + TestDb.Unique();

                api.UpdatePracticeToken(id, token);
                api.UpdatePracticeAdGuid(id, group);

                var read = api.GetPractice(id);
                Assert.Equal(token, read.PracticeToken);
                Assert.Equal(group, Guid.Parse(read.GraphId));
                Assert.Equal(id, api.GetPracticeByName(read.Name).Id);
                Assert.Equal(token, api.GetPracticeByName(read.Name).PracticeToken);

                // A group with no practice is skipped, the others keep their order.
                var found = api.GetPracticeTokensForPracticeGroupIDs(new List<Guid> { Guid.NewGuid(), group });
                // Only the real group's practice comes back, paired with the token just stored.
                var detail = Assert.Single(found);
                Assert.Equal(id, detail.PracticeID);
                Assert.Equal(token, detail.PracticeToken);
            }
        }

        /// <summary>
        /// Practices are created B before A, yet the list returns A first, so it is ordered by
        /// name. Practice C sits under another PHN and is left out. An unknown PHN gives an empty
        /// list, not null.
        /// </summary>
        [Fact]
        public void PracticeListHoldsThePhnsPracticesByName()
        {
            using (var api = new ApiContext())
            {
                int phnId = NewPhn(out _);
                string stem = "List " + TestDb.Unique();
                int second = NewPractice(api, phnId, stem + " B");
                int first = NewPractice(api, phnId, stem + " A");
                NewPractice(api, NewPhn(out _), stem + " C");

                var list = api.GetPracticeList(phnId);
                Assert.Equal(new[] { first, second }, list.Select(p => p.PracticeID));
                Assert.Equal("best practice", list[0].PackageName);
                Assert.Empty(api.GetPracticeList(int.MaxValue));
            }
        }

        /// <summary>
        /// Unknown IDs, names and abbreviations read as null rather than throwing.
        /// </summary>
        [Fact]
        public void AnUnknownPracticeReadsAsNull()
        {
            using (var api = new ApiContext())
            {
                Assert.Null(api.GetPractice(int.MaxValue));
                Assert.Null(api.GetPracticeByName("No practice " + TestDb.Unique()));
                Assert.Null(api.GetPracticeByAbbreviation("N" + TestDb.Unique()));
            }
        }

        /// <summary>
        /// PHNID int.MaxValue names no PHN, so the create fails in the database. The API rethrows
        /// it as a plain Exception whose message starts with the fixed prefix and the procedure
        /// name, followed by the database's own text.
        /// </summary>
        [Fact]
        public void ADatabaseErrorOnCreateIsRewrappedWithTheProcedureName()
        {
            using (var api = new ApiContext())
            {
                var error = Assert.Throws<Exception>(() => api.CreatePractice(new CreatePracticeModel
                {
                    PracticeName = "Orphan " + TestDb.Unique(), Abbreviation = "O", PHNID = int.MaxValue,
                    PracticeSoftwareID = 1, PostCodeID = NewPostCode(out _)
                }));
                Assert.StartsWith("GetPractice: Error executing [dbo].[CreatePractice]. Error was ", error.Message);
            }
        }

        /// <summary>
        /// Each zero, negative, empty or Guid.Empty argument throws ArgumentOutOfRangeException
        /// with its own parameter name. The casing of those names differs between methods, e.g.
        /// "practiceID" against "practiceId". One Guid.Empty in a list is enough to reject the
        /// whole list.
        /// </summary>
        [Fact]
        public void MissingIdsAndTextsAreRefused()
        {
            using (var api = new ApiContext())
            {
                Assert.Equal("practiceID", Assert.Throws<ArgumentOutOfRangeException>(() => api.UpdatePracticeToken(0, "t")).ParamName);
                Assert.Equal("practiceToken", Assert.Throws<ArgumentOutOfRangeException>(() => api.UpdatePracticeToken(1, "")).ParamName);
                Assert.Equal("practiceId", Assert.Throws<ArgumentOutOfRangeException>(() => api.UpdatePracticeAdGuid(0, Guid.NewGuid())).ParamName);
                Assert.Equal("groupId", Assert.Throws<ArgumentOutOfRangeException>(() => api.UpdatePracticeAdGuid(1, Guid.Empty)).ParamName);
                Assert.Equal("practiceGroupID", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetPracticeTokensForPracticeGroupIDs(new List<Guid> { Guid.NewGuid(), Guid.Empty })).ParamName);
                Assert.Equal("practiceId", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetPracticeSftpStatus(0)).ParamName);
                Assert.Equal("practiceId", Assert.Throws<ArgumentOutOfRangeException>(() => api.SetPracticeSftpStatus(-1)).ParamName);
                Assert.Equal("practiceId", Assert.Throws<ArgumentOutOfRangeException>(() => api.UpdateReportFrequency(0, 1, 1)).ParamName);
                Assert.Equal("reportId", Assert.Throws<ArgumentOutOfRangeException>(() => api.UpdateReportFrequency(1, 0, 1)).ParamName);
                Assert.Equal("frequencyId", Assert.Throws<ArgumentOutOfRangeException>(() => api.UpdateReportFrequency(1, 1, 0)).ParamName);
            }
        }

        /// <summary>
        /// A new practice reads SftpPasswordOptions.None. After SetPracticeSftpStatus it reads the
        /// value 1.
        /// </summary>
        [Fact]
        public void SftpStatusIsNoneUntilSet()
        {
            using (var api = new ApiContext())
            {
                int id = NewPractice(api, NewPhn(out _), "Sftp " + TestDb.Unique());
                Assert.Equal(SftpPasswordOptions.None, api.GetPracticeSftpStatus(id));
                api.SetPracticeSftpStatus(id);
                Assert.Equal((SftpPasswordOptions)1, api.GetPracticeSftpStatus(id));
            }
        }

        /// <summary>
        /// The two lookups for an unknown PHN behave differently: GetPHNDetails returns null, while
        /// GetPHNName throws InvalidOperationException. Code that may hold a stale ID should go
        /// through the details call.
        /// </summary>
        [Fact]
        public void PhnIsListedNamedAndDetailedAndAnUnknownNameFails()
        {
            using (var api = new ApiContext())
            {
                string name;
                int phnId = NewPhn(out name);

                Assert.Contains(api.GetPHNList(), p => p.ID == phnId && p.PHNName == name);
                Assert.Equal(name, api.GetPHNName(phnId));
                var details = api.GetPHNDetails(phnId);
                Assert.Equal(phnId, details.ID);
                Assert.Equal(name, details.PHNName);
                Assert.NotEqual(Guid.Empty, Guid.Parse(details.ADGUID));

                Assert.Null(api.GetPHNDetails(int.MaxValue));
                // int.MaxValue is used as an ID that no seeded PHN can have.
                Assert.Throws<InvalidOperationException>(() => api.GetPHNName(int.MaxValue));
            }
        }

        /// <summary>
        /// Post codes are listed as code, a space, then suburb. Since NewPostCode names the suburb
        /// "Suburb " + code, code 3456789 lists as "3456789 Suburb 3456789". A row marked IsDeleted
        /// is left out. Job titles are expected to come back with a GCPHNID above zero.
        /// </summary>
        [Fact]
        public void LookupsListGroupsPackagesJobTitlesAndActivePostCodes()
        {
            using (var api = new ApiContext())
            {
                string group;
                int groupId = NewGroup(out group);
                string title = "Title " + TestDb.Unique();
                TestDb.Execute(TestDb.Api, "INSERT INTO [dbo].[JobTitle] ([JobTitleDescription]) VALUES (@p0)", title);
                string code, deletedCode;
                NewPostCode(out code);
                int deletedId = NewPostCode(out deletedCode);
                TestDb.Execute(TestDb.Api, "UPDATE [Ref].[PostCode] SET [IsDeleted] = @p1 WHERE [ID] = @p0", deletedId, true);

                Assert.Contains(api.GetPracticeGroups(), g => g.ID == groupId && g.GroupName == group);
                Assert.Contains(api.GetPracticeSoftwarePackageNames(), s => s.ID == 2 && s.PackageName == "medical director");
                Assert.Contains(api.GetJobTitleNames(), j => j.GCPHNID > 0 && j.JobTitleDescription == title);
                var postCodes = api.GetPostCodeNames().Select(p => p.Name).ToList();
                Assert.Contains(code + " Suburb " + code, postCodes);
                Assert.DoesNotContain(deletedCode + " Suburb " + deletedCode, postCodes);
            }
        }

        /// <summary>
        /// Writes the recipient straight into the shared Config row with ID 1, then expects
        /// GetConfig to return that row. A created feedback entry shows up in the list with its
        /// text under Details, a positive GCPHNID and a date within an hour of now.
        /// </summary>
        [Fact]
        public void ConfigIsReadAndFeedbackIsCreatedAndListed()
        {
            using (var api = new ApiContext())
            {
                string recipient = "feedback" + TestDb.Unique() + "@example.org";
                TestDb.Execute(TestDb.Api, "UPDATE [Ref].[Config] SET [FeedbackRecipient] = @p0 WHERE [ID] = 1", recipient);
                var config = api.GetConfig();
                Assert.Equal(1, config.GCPHNID);
                Assert.Equal(recipient, config.FeedbackRecipient);

                string details = "Feedback " + TestDb.Unique();
                api.CreateFeedback(new FeedbackModel { URL = "/reports", UserName = "tester", UserRole = "GP", Feedback = details });
                var entry = Assert.Single(api.GetFeedbackList(), f => f.Details == details);
                Assert.Equal("/reports", entry.URL);
                Assert.Equal("GP", entry.UserRole);
                Assert.True(entry.GCPHNID > 0);
                // Duration() makes the check hold whether the stored date is slightly ahead of or
                // behind the local clock.
                Assert.True((DateTime.Now - entry.Date).Duration() < TimeSpan.FromHours(1));
            }
        }

        /// <summary>
        /// Seeds the chain from component to third-party software link to licence detail. Listing
        /// by component returns the software with the version taken from its licence. Its
        /// LicenseDetailID then fetches the terms, and an unknown licence ID gives null.
        /// </summary>
        [Fact]
        public void ComponentListsItsThirdPartySoftwareWithLicences()
        {
            using (var api = new ApiContext())
            {
                string stem = "C" + TestDb.Unique();
                TestDb.Execute(TestDb.Api, "INSERT INTO [Ref].[Component] ([Name]) VALUES (@p0)", stem);
                TestDb.Execute(TestDb.Api, "INSERT INTO [Ref].[ThirdPartySoftware] ([Name]) VALUES (@p0)", stem + " lib");
                int componentId = Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT [ID] FROM [Ref].[Component] WHERE [Name] = @p0", stem));
                TestDb.Execute(TestDb.Api, "INSERT INTO [Ref].[ComponentThirdPartySoftware] ([ComponentID], [ThirdPartySoftwareID]) SELECT @p0, [ID] FROM [Ref].[ThirdPartySoftware] WHERE [Name] = @p1", componentId, stem + " lib");
                TestDb.Execute(TestDb.Api, "INSERT INTO [Ref].[LicenseDetail] ([ComponentThirdPartySoftwareID], [Version], [LicenseTerms]) SELECT [ID], '2.1', @p1 FROM [Ref].[ComponentThirdPartySoftware] WHERE [ComponentID] = @p0", componentId, stem + " terms");

                var software = Assert.Single(api.GetThirdPartySoftwareDetailsByComponent(componentId));
                Assert.Equal(stem + " lib", software.Name);
                Assert.Equal("2.1", software.Version);

                var licence = api.GetLicenseDetail(software.LicenseDetailID);
                Assert.Equal(software.LicenseDetailID, licence.ID);
                Assert.Equal(stem + " terms", licence.LicenseTerms);
                Assert.Null(api.GetLicenseDetail(int.MaxValue));
            }
        }

        [Fact]
        public void ReportFrequencyOfAPracticeReportIsUpdatedAndFrequenciesAndGpActionsAreQueried()
        {
            using (var api = new ApiContext())
            {
                string stem = "Every " + TestDb.Unique();
                TestDb.Execute(TestDb.Api, "INSERT INTO [Reports].[ReportFrequency] ([Frequency]) VALUES (@p0), (@p1)", stem + " days", stem + " weeks");
                TestDb.Execute(TestDb.Api, "INSERT INTO [Ref].[AlertGPAction] ([Action], [IsDefault], [IncorrectRecipient], [CreatedBy], [CreatedDate]) VALUES (@p0, @p1, @p2, 'tester', @p3)", stem, true, false, DateTime.Now);
                // ReportFrequencies and GPActions are queried with LINQ. Filtering on the unique
                // stem keeps out rows from other tests, and sorting by ID relies on the "days" row
                // having the lower ID.
                var frequencies = api.ReportFrequencies.Where(f => f.Frequency.StartsWith(stem)).OrderBy(f => f.ID).ToList();
                Assert.Equal(new[] { stem + " days", stem + " weeks" }, frequencies.Select(f => f.Frequency));
                var action = Assert.Single(api.GPActions.Where(a => a.Action == stem).ToList());
                Assert.True(action.IsDefault);
                Assert.False(action.IncorrectRecipient);

                int id = NewPractice(api, NewPhn(out _), "Reports " + TestDb.Unique());
                // The practice report for report 7 is seeded with the first frequency.
                // UpdateReportFrequency must move it to the second, which is checked straight from
                // the table.
                TestDb.Execute(TestDb.Api, "INSERT INTO [Reports].[PracticeReport] ([PracticeID], [ReportID], [ReportFrequencyID]) VALUES (@p0, 7, @p1)", id, frequencies[0].ID);
                api.UpdateReportFrequency(id, 7, frequencies[1].ID);
                Assert.Equal(frequencies[1].ID, Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT [ReportFrequencyID] FROM [Reports].[PracticeReport] WHERE [PracticeID] = @p0 AND [ReportID] = 7", id)));
            }
        }

        /// <summary>
        /// Creates the practice through the API with software ID 1, a fresh post code and a unique
        /// abbreviation, and returns the new ID.
        /// </summary>
        private static int NewPractice(ApiContext api, int phnId, string name)
        {
            return api.CreatePractice(new CreatePracticeModel
            {
                PracticeName = name, Abbreviation = "A" + TestDb.Unique(), PHNID = phnId,
                PracticeSoftwareID = 1, PostCodeID = NewPostCode(out _)
            }).Value;
        }

        /// <summary>
        /// The ADGUID is a new random GUID stored as text, which the PHN details test parses back
        /// and expects to be non-empty.
        /// </summary>
        private static int NewPhn(out string name)
        {
            name = "PHN " + TestDb.Unique();
            TestDb.Execute(TestDb.Api, "INSERT INTO [dbo].[PHN] ([PHNName], [ADGUID]) VALUES (@p0, @p1)", name, Guid.NewGuid().ToString());
            return Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT [ID] FROM [dbo].[PHN] WHERE [PHNName] = @p0", name));
        }

        /// <summary>
        /// Taking Unique() modulo 10,000,000 keeps the code to at most seven digits, e.g. 123456789
        /// gives "3456789". The ID is read back by the suburb text built from that code.
        /// </summary>
        private static int NewPostCode(out string code)
        {
            code = (TestDb.Unique() % 10000000).ToString();
            TestDb.Execute(TestDb.Api, "INSERT INTO [Ref].[PostCode] ([Code], [Suburb]) VALUES (@p0, @p1)", code, "Suburb " + code);
            return Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT [ID] FROM [Ref].[PostCode] WHERE [Suburb] = @p0", "Suburb " + code));
        }

        /// <summary>
        /// Inserts a group under a unique name and returns its ID by looking the name up.
        /// </summary>
        private static int NewGroup(out string name)
        {
            name = "Group " + TestDb.Unique();
            TestDb.Execute(TestDb.Api, "INSERT INTO [dbo].[PracticeGroup] ([GroupName]) VALUES (@p0)", name);
            return Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT [ID] FROM [dbo].[PracticeGroup] WHERE [GroupName] = @p0", name));
        }
    }
}
