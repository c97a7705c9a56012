/*
 * Checks the AutoMapper profiles registered by TestDb.RegisterMaps. One test validates the whole
 * configuration, and two map in-memory BP and MD entities into PatientModel and ConsultationModel
 * and compare fields, with no database involved.
 */
namespace LanraTec.Data.Tests
{
    using System;
    using System.Collections.Generic;
    using global::AutoMapper;
    using LanraTec.Models.Data;
    using Xunit;
    using BP = LanraTec.Data.BestPractice.Entities;
    using MD = LanraTec.Data.MedicalDirector.Entities;

    public class MappingTests
    {
        public MappingTests()
        {
            TestDb.RegisterMaps();
        }

        [Fact]
        public void RegisterBuildsAndValidatesEveryProfile()
        {
            // This throws if any destination member of a registered map has no source, so a new
            // model property fails here until its profile covers it.
            Mapper.Configuration.AssertConfigurationIsValid();
        }

        [Fact]
        public void BestPracticePatientTakesTheNewestNonBlankEmail()
        {
            var patient = new BP.Patient
            {
                InternalID = 7, SexCode = 1,
                Emails = new List<BP.PatientEmail>
                {
                    new BP.PatientEmail { Email = "old@example.org", Created = new DateTime(2020, 1, 1) },
                    new BP.PatientEmail { Email = "  ", Created = new DateTime(2022, 1, 1) },
                    new BP.PatientEmail { Email = "new@example.org", Created = new DateTime(2021, 1, 1) },
                },
            };

            var model = Mapper.Map<PatientModel>(patient);

            Assert.Equal("new@example.org", model.Email);
            Assert.Equal("Female", model.Gender);

            patient.Emails = new List<BP.PatientEmail>();
            // With no emails the mapped Email is string.Empty, not null.
            Assert.Equal(string.Empty, Mapper.Map<PatientModel>(patient).Email);
        }

        [Fact]
        public void MedicalDirectorConsultationTakesItsPractitionerFromStaff()
        {
            var consultation = new MD.Consultation
            {
                PROGRESS_ID = 3,
                Staff = new MD.Staff { RESOURCE_ID = 12, NAME = "Dr Who" },
            };

            // The practitioner comes from the Staff navigation: RESOURCE_ID gives its Id and NAME
            // its Name.
            var model = Mapper.Map<ConsultationModel>(consultation);

            Assert.Equal(3, model.Id);
            Assert.Equal(12, model.Practitioner.Id);
            Assert.Equal("Dr Who", model.Practitioner.Name);
        }
    }
}
