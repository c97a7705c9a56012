/*
 * Integration tests that run ApiContext against the test database to check per-practice patient
 * consent: the combined opt-out flag, the secondary-usage and link-my-data flags, the sharing
 * detail that reads them back, bulk status updates and argument checks. Each test seeds its own
 * practice and patients with direct SQL through TestDb. TestDb.Unique() keeps names and EIDs from
 * colliding with rows left by other tests. Patients are keyed by practice plus EID, so several
 * tests seed the same EID under two practices to show that a change under one practice doesn't
 * reach the other.
 */
namespace LanraTec.Data.Tests
{
    using System;
    using System.Collections.Generic;
    using LanraTec.Data.Api;
    using LanraTec.Models.Api;
    using Xunit;

    /// <summary>
    /// Job 11: patient consent (opt-out, secondary usage, link-my-data, patient statuses, sharing
    /// detail).
    /// </summary>
    public class PatientConsentTests
    {
        /// <summary>
        /// Sets all three sharing choices, then reads them through both the single getter and the
        /// sharing detail. PracticeSoftwareOptOut stays false because the call made here doesn't
        /// pass practiceSoftware. Clearing the flag at the end shows the opt-out can be reversed.
        /// </summary>
        [Fact]
        public void OptOutIsSetAndReadBackWithTheOtherSharingChoices()
        {
            using (var api = new ApiContext())
            {
                int practiceId = NewPractice();
                string eid = NewPatient(practiceId);
                // A freshly seeded patient starts not opted out, so the later true reads can only
                // come from the set calls.
                Assert.False(api.GetPatientOptOutStatus(practiceId, eid));

                api.SetPatientOptOutStatus(practiceId, eid, true);
                api.SetPatientSecondaryUsageOptedOutStatus(practiceId, eid, true);
                api.SetPatientLinkMyDataOptOutStatus(practiceId, eid, true);

                Assert.True(api.GetPatientOptOutStatus(practiceId, eid));
                var sharing = api.GetPatientSharingDetail(practiceId, eid);
                Assert.True(sharing.LanraTecOptOut);
                Assert.False(sharing.PracticeSoftwareOptOut);
                Assert.True(sharing.DoNotAllowSecondaryUsage);
                Assert.True(sharing.DoNotLinkMyData);

                api.SetPatientOptOutStatus(practiceId, eid, false);
                Assert.False(api.GetPatientOptOutStatus(practiceId, eid));
            }
        }

        /// <summary>
        /// Seeded rows start with StatusCode 'A' and PatientStatus 1, so Status reads "A1" for any
        /// untouched row. The listed patient, sent code "I" and status 4, must read "I4".
        /// </summary>
        [Fact]
        public void PatientStatusesAreStoredForTheListedPatientsOfThePractice()
        {
            using (var api = new ApiContext())
            {
                int practiceId = NewPractice();
                string eid = NewPatient(practiceId);
                string other = NewPatient(practiceId);
                int otherPractice = NewPractice();
                // The same EID under a second practice shows the update is scoped by the model's
                // PracticeID, not by EID alone.
                NewPatient(otherPractice, eid);

                api.UpdatePatientStatuses(new UpdatePatientStatusModel
                {
                    PracticeID = practiceId,
                    Patients = new List<PatientStatusDetailModel> { new PatientStatusDetailModel { EID = eid, StatusCode = "I", PatientStatus = 4 } }
                });

                Assert.Equal("I4", Status(practiceId, eid));
                Assert.Equal("A1", Status(practiceId, other));
                Assert.Equal("A1", Status(otherPractice, eid));
            }
        }

        /// <summary>
        /// An opt-out recorded with practiceSoftware: true is not undone by a later web-client call
        /// passing false. With only the practice-software flag left set, the combined getter still
        /// reads true, while the sharing detail reports the two sources apart.
        /// </summary>
        [Fact]
        public void PracticeSoftwareOptOutCountsButIsKeptApartFromTheWebClients()
        {
            using (var api = new ApiContext())
            {
                int practiceId = NewPractice();
                string eid = NewPatient(practiceId);

                api.SetPatientOptOutStatus(practiceId, eid, true, practiceSoftware: true);
                api.SetPatientOptOutStatus(practiceId, eid, false);

                Assert.True(api.GetPatientOptOutStatus(practiceId, eid));
                var sharing = api.GetPatientSharingDetail(practiceId, eid);
                Assert.True(sharing.PracticeSoftwareOptOut);
                Assert.False(sharing.LanraTecOptOut);
            }
        }

        [Fact]
        public void ConsentIsKeptPerPracticeAndAnUnknownPatientIsNotOptedOut()
        {
            using (var api = new ApiContext())
            {
                int practiceId = NewPractice();
                int otherPractice = NewPractice();
                string eid = NewPatient(practiceId);
                NewPatient(otherPractice, eid);

                api.SetPatientOptOutStatus(practiceId, eid, true);
                api.SetPatientLinkMyDataOptOutStatus(practiceId, eid, true);

                // The consent was set under practiceId only, so the same EID under otherPractice
                // still reads not opted out and not link-blocked.
                Assert.False(api.GetPatientOptOutStatus(otherPractice, eid));
                Assert.False(api.GetPatientSharingDetail(otherPractice, eid).DoNotLinkMyData);
                // For an EID never seeded, the flag getter returns false but the sharing detail
                // returns null, so callers of the detail must handle null.
                Assert.False(api.GetPatientOptOutStatus(practiceId, "E" + TestDb.Unique()));
                Assert.Null(api.GetPatientSharingDetail(practiceId, "E" + TestDb.Unique()));
            }
        }

        /// <summary>
        /// A practiceId of 0 or -1 and an empty or null eid each throw ArgumentOutOfRangeException
        /// naming the offending parameter. UpdatePatientStatuses checks the model's PracticeID,
        /// which is not set here.
        /// </summary>
        [Fact]
        public void MissingPracticeAndEidAreRefused()
        {
            using (var api = new ApiContext())
            {
                Assert.Equal("practiceId", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetPatientOptOutStatus(0, "E1")).ParamName);
                Assert.Equal("practiceId", Assert.Throws<ArgumentOutOfRangeException>(() => api.SetPatientOptOutStatus(0, "E1", true)).ParamName);
                Assert.Equal("practiceId", Assert.Throws<ArgumentOutOfRangeException>(() => api.SetPatientSecondaryUsageOptedOutStatus(-1, "E1", true)).ParamName);
                Assert.Equal("practiceId", Assert.Throws<ArgumentOutOfRangeException>(() => api.SetPatientLinkMyDataOptOutStatus(0, "E1", true)).ParamName);
                Assert.Equal("practiceId", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetPatientSharingDetail(0, "E1")).ParamName);
                Assert.Equal("eid", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetPatientSharingDetail(1, "")).ParamName);
                Assert.Equal("eid", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetPatientOptOutStatus(1, "")).ParamName);
                Assert.Equal("eid", Assert.Throws<ArgumentOutOfRangeException>(() => api.SetPatientSecondaryUsageOptedOutStatus(1, null, true)).ParamName);
                Assert.Equal("PracticeID", Assert.Throws<ArgumentOutOfRangeException>(() => api.UpdatePatientStatuses(new UpdatePatientStatusModel { Patients = new List<PatientStatusDetailModel>() })).ParamName);
            }
        }

        /// <summary>
        /// Seeds a PHN, a post code and a practice that all share one unique name, so the
        /// INSERT…SELECT can find the PHN and the post code by that name. The new PracticeID is
        /// then read back by OrganisationName. Software ID 1 and post code '2000' are fixed for
        /// every practice.
        /// </summary>
        private static int NewPractice()
        {
            string name = "Consent " + TestDb.Unique();
            TestDb.Execute(TestDb.Api, "INSERT INTO [dbo].[PHN] ([PHNName], [ADGUID]) VALUES (@p0, @p1)", name, Guid.NewGuid().ToString());
            TestDb.Execute(TestDb.Api, "INSERT INTO [Ref].[PostCode] ([Code], [Suburb]) VALUES ('2000', @p0)", name);
            TestDb.Execute(TestDb.Api,
                "INSERT INTO [dbo].[Practice] ([OrganisationName], [Abbreviation], [PHNID], [PracticeSoftwareID], [PostCodeID]) " +
                "SELECT @p0, 'C', [ID], 1, (SELECT [ID] FROM [Ref].[PostCode] WHERE [Suburb] = @p0) FROM [dbo].[PHN] WHERE [PHNName] = @p0", name);
            return Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT [PracticeID] FROM [dbo].[Practice] WHERE [OrganisationName] = @p0", name));
        }

        /// <summary>
        /// Passing an existing eid reuses it, which puts the same EID under another practice. Every
        /// seeded patient starts as 'A' with status 1.
        /// </summary>
        private static string NewPatient(int practiceId, string eid = null)
        {
            eid = eid ?? "E" + TestDb.Unique();
            TestDb.Execute(TestDb.Api,
                "INSERT INTO [PS].[Patient] ([PracticeID], [PatientID], [EID], [StatusCode], [PatientStatus]) VALUES (@p0, @p1, @p2, 'A', 1)",
                practiceId, TestDb.Unique(), eid);
            return eid;
        }

        /// <summary>
        /// Joins code and status into one string, so 'I' and 4 read as "I4" and both columns can be
        /// checked in a single assertion.
        /// </summary>
        private static string Status(int practiceId, string eid)
        {
            return (string)TestDb.Scalar(TestDb.Api,
                "SELECT CONCAT([StatusCode], [PatientStatus]) FROM [PS].[Patient] WHERE [PracticeID] = @p0 AND [EID] = @p1", practiceId, eid);
        }
    }
}
