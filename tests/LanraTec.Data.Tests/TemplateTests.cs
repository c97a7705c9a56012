/*
 * Tests templates through ApiContext. Templates with types and keywords are created and updated,
 * their uploaded file is stored in the "templates" blob container of local development storage,
 * and GetTemplateContent returns content per practice. A practice gets a template through a
 * PracticeTemplate row inserted by MakeAvailable, and ReadBlob downloads the returned BlobURL to
 * check the stored text. Helpers give each type, keyword, template and practice a TestDb.Unique
 * name, so searches by name return a single row.
 */
namespace LanraTec.Data.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Web;
    using LanraTec.Data.Api;
    using LanraTec.Models.Api;
    using Microsoft.WindowsAzure.Storage;
    using Xunit;

    /// <summary>
    /// Job 15: templates (create/update with the file uploaded to blob storage, types, keywords,
    /// titles, content, availability).
    /// </summary>
    public class TemplateTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test; RegisterMaps
        /// holds a lock and a flag, so the maps are registered only once.
        /// </summary>
        public TemplateTests()
        {
            TestDb.RegisterMaps();
        }

        /// <summary>
        /// The test expects a new template to read back at version 1 with CreatedBy "PSAPI" and its
        /// keyword link. Once made available, its URL should lead to the uploaded text.
        /// </summary>
        [Fact]
        public void TemplateCreatedWithAFileIsReadBackAndItsFileIsInTheContainer()
        {
            using (var api = new ApiContext())
            {
                int typeId = NewType(api, out string type);
                int keywordId = NewKeyword(api, out string keyword);
                string title = "Template " + TestDb.Unique();
                // A keyword link ID of -1 marks a new link; the keyword test below shows an entry
                // with ID 5 is not added on create.
                api.CreateTemplate(new TemplateModel
                {
                    Title = title,
                    Description = "Care plan",
                    TemplateTypeID = typeId,
                    UploadFile = new PostedFile("care plan.txt", "care plan v1"),
                    TemplateKeywords = new List<TemplateKeywordModel> { new TemplateKeywordModel { ID = -1, KeywordID = keywordId } }
                });

                // GetTemplates searches by the text given; the unique title makes the match
                // single.
                var listed = Assert.Single(api.GetTemplates(title));
                Assert.Equal(type, listed.Type);
                var read = api.GetTemplate(listed.ID);
                Assert.Equal(title, read.Title);
                Assert.Equal("Care plan", read.Description);
                Assert.Equal(1, read.Version);
                Assert.Equal("PSAPI", read.CreatedBy);
                var link = Assert.Single(read.TemplateKeywords);
                Assert.Equal(keyword, link.Keyword);
                Assert.Equal(title, link.Template);

                int practiceId = NewPractice();
                MakeAvailable(practiceId, listed.ID);
                // With the last argument false, content is only returned when the template is
                // available to the practice, which MakeAvailable just arranged.
                string url = api.GetTemplateContent(practiceId, listed.ID, 7, false).BlobURL;
                // The blob name ends with "-" and the file name, with its space escaped as %20 in
                // the URL; ReadBlob unescapes it again.
                Assert.EndsWith("-care%20plan.txt", url);
                Assert.Equal("care plan v1", ReadBlob(url));
            }
        }

        /// <summary>
        /// Covers updates: new title and keyword edits without a file keep version 1 and the old
        /// URL, while a new file raises the version to 2 and gets a new blob.
        /// </summary>
        [Fact]
        public void UpdateRaisesTheVersionOnlyForANewFileAndEditsKeywords()
        {
            using (var api = new ApiContext())
            {
                int practiceId = NewPractice();
                int kept = NewKeyword(api, out string keptName);
                int removed = NewKeyword(api, out _);
                int added = NewKeyword(api, out string addedName);
                int id = NewTemplate(api, NewType(api, out _), "first", kept, removed);
                MakeAvailable(practiceId, id);
                string firstUrl = api.GetTemplateContent(practiceId, id, 1, false).BlobURL;
                var links = api.GetTemplate(id).TemplateKeywords;

                // The keyword list on the update holds only edits: the removed link by its ID with
                // IsDeleted, the new keyword with ID -1. The kept keyword is not listed and is
                // expected to stay.
                var model = api.GetTemplate(id);
                model.Title += " v2";
                model.TemplateKeywords = new List<TemplateKeywordModel>
                {
                    new TemplateKeywordModel { ID = links.Single(k => k.KeywordID == removed).ID, IsDeleted = true },
                    new TemplateKeywordModel { ID = -1, KeywordID = added }
                };
                // No UploadFile is set, so the version and blob URL are expected to stay as they
                // were.
                api.UpdateTemplate(model);

                var updated = api.GetTemplate(id);
                Assert.EndsWith(" v2", updated.Title);
                Assert.Equal(1, updated.Version);
                // UpdatedBy comes back as "PSAPI", though no user is passed to UpdateTemplate.
                Assert.Equal("PSAPI", updated.UpdatedBy);
                Assert.Equal(new[] { added, kept }.OrderBy(k => k), updated.TemplateKeywords.Select(k => k.KeywordID).OrderBy(k => k));
                Assert.Equal(firstUrl, api.GetTemplateContent(practiceId, id, 1, false).BlobURL);
                var available = Assert.Single(api.GetTemplatesAvailableForPractice(practiceId));
                // Keywords is the names joined by ", " in ordinal order, e.g. "kw1001, kw1003".
                Assert.Equal(string.Join(", ", new[] { keptName, addedName }.OrderBy(n => n, StringComparer.Ordinal)), available.Keywords);

                // A new file on the same model raises the version; the empty keyword list makes no
                // keyword edits here.
                updated.UploadFile = new PostedFile("second.txt", "second");
                updated.TemplateKeywords = new List<TemplateKeywordModel>();
                api.UpdateTemplate(updated);

                Assert.Equal(2, api.GetTemplate(id).Version);
                string secondUrl = api.GetTemplateContent(practiceId, id, 1, false).BlobURL;
                Assert.NotEqual(firstUrl, secondUrl);
                Assert.Equal("second", ReadBlob(secondUrl));
                // The first blob can still be read after the second upload.
                Assert.Equal("first", ReadBlob(firstUrl));
            }
        }

        /// <summary>
        /// Covers deletion: a deleted template leaves the title list and the practice's list and
        /// yields no content, then reappears in both once restored.
        /// </summary>
        [Fact]
        public void DeletedTemplatesAreHiddenUntilRestored()
        {
            using (var api = new ApiContext())
            {
                int practiceId = NewPractice();
                int id = NewTemplate(api, NewType(api, out _), "content");
                MakeAvailable(practiceId, id);

                api.ToggleTemplateDeleteStatus(id, true);
                Assert.True(api.GetTemplate(id).IsDeleted);
                Assert.DoesNotContain(api.GetTemplateTitles(), t => t.ID == id);
                Assert.Empty(api.GetTemplatesAvailableForPractice(practiceId));
                // Even with the last argument true, a deleted template yields null content.
                Assert.Null(api.GetTemplateContent(practiceId, id, 1, true));

                api.ToggleTemplateDeleteStatus(id, false);
                Assert.Contains(api.GetTemplateTitles(), t => t.ID == id);
                Assert.Equal(id, Assert.Single(api.GetTemplatesAvailableForPractice(practiceId)).ID);
            }
        }

        /// <summary>
        /// The last argument true fetches content for a template the practice does not have, and
        /// false yields null for it.
        /// </summary>
        [Fact]
        public void OnlyPhnUsersGetTheContentOfATemplateNotAvailableToThePractice()
        {
            using (var api = new ApiContext())
            {
                int practiceId = NewPractice();
                int otherPractice = NewPractice();
                int typeId = NewType(api, out string type);
                int mine = NewTemplate(api, typeId, "mine");
                int theirs = NewTemplate(api, typeId, "theirs");
                MakeAvailable(practiceId, mine);
                MakeAvailable(otherPractice, theirs);

                var available = Assert.Single(api.GetTemplatesAvailableForPractice(practiceId));
                Assert.Equal(mine, available.ID);
                Assert.Equal(type, available.Type);
                // A template with no keywords gives an empty string, not null.
                Assert.Equal("", available.Keywords);
                Assert.Null(api.GetTemplateContent(practiceId, theirs, 1, false));
                Assert.Equal("theirs", ReadBlob(api.GetTemplateContent(practiceId, theirs, 1, true).BlobURL));
            }
        }

        /// <summary>
        /// Covers keywords on create: only links with ID -1 are added. An empty file is not
        /// uploaded, yet content still comes back, with a null BlobURL.
        /// </summary>
        [Fact]
        public void TemplateKeywordsAreAddedOnlyWhenNewAndHiddenWhenToggled()
        {
            using (var api = new ApiContext())
            {
                int typeId = NewType(api, out _);
                int first = NewKeyword(api, out _);
                int second = NewKeyword(api, out _);
                string title = "Template " + TestDb.Unique();
                api.CreateTemplate(new TemplateModel
                {
                    Title = title,
                    TemplateTypeID = typeId,
                    UploadFile = new PostedFile("empty.txt", ""),
                    TemplateKeywords = new List<TemplateKeywordModel>
                    {
                        new TemplateKeywordModel { ID = -1, KeywordID = first },
                        new TemplateKeywordModel { ID = 5, KeywordID = second }
                    }
                });
                // The ID is found through GetTemplateTitles, matched by the unique title.
                int id = Assert.Single(api.GetTemplateTitles(), t => t.Title == title).ID;

                // An empty file is not uploaded.
                int practiceId = NewPractice();
                MakeAvailable(practiceId, id);
                Assert.Null(api.GetTemplateContent(practiceId, id, 1, false).BlobURL);

                var link = Assert.Single(api.GetTemplate(id).TemplateKeywords);
                Assert.Equal(first, link.KeywordID);
                // A hidden link drops out of both GetTemplate and GetTemplates, and showing it
                // again brings it back.
                api.ToggleTemplateKeywordDeleteStatus(link.ID, true);
                Assert.Empty(api.GetTemplate(id).TemplateKeywords);
                Assert.Empty(Assert.Single(api.GetTemplates(title)).TemplateKeywords);
                api.ToggleTemplateKeywordDeleteStatus(link.ID, false);
                Assert.Single(api.GetTemplate(id).TemplateKeywords);
            }
        }

        /// <summary>
        /// A deleted type leaves GetTemplateTypeNames but is still found by the GetTemplateTypes
        /// search, marked IsDeleted.
        /// </summary>
        [Fact]
        public void TemplateTypeIsCreatedReadUpdatedAndToggled()
        {
            using (var api = new ApiContext())
            {
                int id = NewType(api, out string type);
                var read = api.GetTemplateType(id);
                Assert.Equal(type, read.Type);
                Assert.Equal("Letters & forms", read.Description);
                Assert.Contains(api.GetTemplateTypeNames(), t => t.ID == id);

                // "tester" is passed as the user argument, as in NewType.
                api.UpdateTemplateType(new TemplateTypeModel { ID = id, Type = type + " v2", Description = "Forms" }, "tester");
                read = api.GetTemplateType(id);
                Assert.Equal(type + " v2", read.Type);
                Assert.Equal("Forms", read.Description);

                api.ToggleTemplateTypeDeleteStatus(id, true);
                Assert.True(api.GetTemplateType(id).IsDeleted);
                Assert.DoesNotContain(api.GetTemplateTypeNames(), t => t.ID == id);
                Assert.True(Assert.Single(api.GetTemplateTypes(type)).IsDeleted);
                api.ToggleTemplateTypeDeleteStatus(id, false);
                Assert.Contains(api.GetTemplateTypeNames(), t => t.ID == id);
            }
        }

        /// <summary>
        /// An ID of 0 throws ArgumentOutOfRangeException naming the argument at fault; an ID with
        /// no row throws InvalidOperationException.
        /// </summary>
        [Fact]
        public void MissingIdsAreRefused()
        {
            using (var api = new ApiContext())
            {
                Assert.Equal("id", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetTemplate(0)).ParamName);
                Assert.Equal("id", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetTemplateType(0)).ParamName);
                Assert.Equal("practiceID", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetTemplatesAvailableForPractice(0)).ParamName);
                Assert.Equal("practiceID", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetTemplateContent(0, 1, 1, true)).ParamName);
                Assert.Equal("templateID", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetTemplateContent(1, 0, 1, true)).ParamName);
                Assert.Throws<InvalidOperationException>(() => api.GetTemplate(int.MaxValue));
            }
        }

        /// <summary>An uploaded file as the web caller hands it in.</summary>
        private sealed class PostedFile : HttpPostedFileBase
        {
            private readonly string name;
            private readonly byte[] content;

            /// <summary>
            /// Content is stored as UTF-8 bytes, so ContentLength is the byte count and "" gives 0,
            /// which the empty-file case relies on.
            /// </summary>
            public PostedFile(string name, string content)
            {
                this.name = name;
                this.content = Encoding.UTF8.GetBytes(content);
            }

            public override string FileName => name;
            public override int ContentLength => content.Length;
            public override string ContentType => "text/plain";
            /// <summary>
            /// Each read gets a new stream at position 0, so the content can be read more than
            /// once.
            /// </summary>
            public override Stream InputStream => new MemoryStream(content);
        }

        private static string ReadBlob(string url)
        {
            // Development storage settings point at the local storage emulator; "templates" is the
            // container the uploads are expected in.
            var container = CloudStorageAccount.Parse("UseDevelopmentStorage=true").CreateCloudBlobClient().GetContainerReference("templates");
            // The URL's last segment, unescaped, is the blob name, e.g. "…-care%20plan.txt"
            // becomes "…-care plan.txt".
            return container.GetBlockBlobReference(Uri.UnescapeDataString(new Uri(url).Segments.Last())).DownloadText();
        }

        private static int NewType(ApiContext api, out string type)
        {
            type = "Type " + TestDb.Unique();
            api.CreateTemplateType(new TemplateTypeModel { Type = type, Description = "Letters & forms" }, "tester");
            // The unique type name makes the search return only this type.
            return Assert.Single(api.GetTemplateTypes(type)).ID;
        }

        private static int NewKeyword(ApiContext api, out string name)
        {
            name = "kw" + TestDb.Unique();
            api.CreateKeyword(new KeywordModel { Name = name });
            // The keyword's ID is found by its unique name.
            return api.GetKeywordByName(name).ID;
        }

        /// <summary>A template whose file holds the given text, linked to the keywords.</summary>
        private static int NewTemplate(ApiContext api, int typeId, string content, params int[] keywordIds)
        {
            string title = "Template " + TestDb.Unique();
            api.CreateTemplate(new TemplateModel
            {
                Title = title,
                Description = "Test template",
                TemplateTypeID = typeId,
                UploadFile = new PostedFile(title + ".txt", content),
                TemplateKeywords = keywordIds.Select(k => new TemplateKeywordModel { ID = -k, KeywordID = k }).ToList()
            });
            return Assert.Single(api.GetTemplates(title)).ID;
        }

        private static void MakeAvailable(int practiceId, int templateId)
        {
            // Availability is granted by SQL alone, with no ApiContext call.
            TestDb.Execute(TestDb.Api, "INSERT INTO [API].[PracticeTemplate] ([PracticeID], [TemplateID]) VALUES (@p0, @p1)", practiceId, templateId);
        }

        /// <summary>
        /// The PHN and postcode are joined, each filtered by the shared unique name, so the
        /// INSERT…SELECT makes exactly one practice.
        /// </summary>
        private static int NewPractice()
        {
            string name = "Templates " + TestDb.Unique();
            TestDb.Execute(TestDb.Api, "INSERT INTO [dbo].[PHN] ([PHNName], [ADGUID]) VALUES (@p0, @p1)", name, Guid.NewGuid().ToString());
            TestDb.Execute(TestDb.Api, "INSERT INTO [Ref].[PostCode] ([Code], [Suburb]) VALUES ('4000', @p0)", name);
            TestDb.Execute(TestDb.Api, "INSERT INTO [dbo].[Practice] ([OrganisationName], [Abbreviation], [PHNID], [PracticeSoftwareID], [PostCodeID]) " +
                "SELECT @p0, 'TP', h.[ID], 1, c.[ID] FROM [dbo].[PHN] h, [Ref].[PostCode] c WHERE h.[PHNName] = @p0 AND c.[Suburb] = @p0", name);
            return Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT [PracticeID] FROM [dbo].[Practice] WHERE [OrganisationName] = @p0", name));
        }
    }
}
