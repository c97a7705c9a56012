/*
 * Tells AutoMapper how to turn MedicalDirector data rows into LanraTec model objects:
 * practitioners, patients, patient emails, medications, drugs and consultations. Each map pairs a
 * model property with a source column, computes a value, or ignores the property. The consultation
 * map reuses the patient and staff maps for its nested objects. The email map relies on the
 * PatientEmail-to-string conversion for its final value.
 */
using AutoMapper;
using LanraTec.Models.Data;
using LanraTec.Data.MedicalDirector.Entities;
using LanraTec.Data.MedicalDirector;
using System.Linq;
using LanraTec.Models.Reference;

namespace LanraTec.Data.MedicalDirector
{
    /// <summary>
    /// AutoMapper only uses these maps once this profile is added to a mapper configuration.
    /// </summary>
    public class MedicalDirectorProfile : Profile
    {
        /// <summary>
        /// Every map is registered here, so the maps have no required order among themselves.
        /// </summary>
        public MedicalDirectorProfile()
        {
            // Practitioners keep the source RESOURCE_ID as their Id, the same key the Staff map
            // below uses.
            CreateMap<PractitionerDetails, PractitionerModel>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.RESOURCE_ID))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(source => source.NAME));

            // A consultation's practitioner comes from its Staff row.
            CreateMap<Staff, PractitionerModel>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.RESOURCE_ID))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(source => source.NAME));

            // Properties marked Ignore are not set by this map and keep whatever the model gives
            // them. Suburb and City both come from CITY. First, middle and last names are trimmed,
            // while the other text columns are copied as stored.
            CreateMap<Patient, PatientModel>()
                .ForMember(dest => dest.AddressLine1, opt => opt.MapFrom(source => source.STREET_LINE_1))
                .ForMember(dest => dest.AddressLine2, opt => opt.MapFrom(source => source.STREET_LINE_2))
                .ForMember(dest => dest.AddressLine3, opt => opt.MapFrom(source => source.STREET_LINE_3))
                .ForMember(dest => dest.City, opt => opt.MapFrom(source => source.CITY))
                .ForMember(dest => dest.DateOfBirth, opt => opt.MapFrom(source => source.DOB))
                .ForMember(dest => dest.Email, opt => opt.MapFrom(
                    source => source.Emails.OrderByDescending(email => email.STAMP_CREATED_DATETIME)
                        .FirstOrDefault(email => email.EMAIL_ADDRESS != null && !string.IsNullOrEmpty(email.EMAIL_ADDRESS.Trim()))))
                .ForMember(dest => dest.Enabled, opt => opt.MapFrom(source => source.STATUS_CODE == "A" || source.STATUS_CODE == "V"  ))
                .ForMember(dest => dest.MDStatusCode, opt => opt.MapFrom(source => source.STATUS_CODE))
                .ForMember(dest => dest.BPStatusCode, opt => opt.Ignore())
                .ForMember(dest => dest.FirstNames, opt => opt.MapFrom(source => source.FIRST_NAME.Trim()))
                .ForMember(dest => dest.Gender, opt => opt.MapFrom<MedicalDirectorGenderResolver>())
                .ForMember(dest => dest.HomePhone, opt => opt.MapFrom(source => source.PHONE_HOME))
                .ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.PATIENT_ID))
                .ForMember(dest => dest.EID, opt => opt.Ignore())
                .ForMember(dest => dest.KnownAs, opt => opt.MapFrom(source => source.KNOWN_AS))
                .ForMember(dest => dest.MiddleNames, opt => opt.MapFrom(source => source.MIDDLE_NAME.Trim()))
                .ForMember(dest => dest.MobilePhone, opt => opt.MapFrom(source => source.PHONE_MOBILE))
                .ForMember(dest => dest.DoNotLinkMyData, opt => opt.Ignore())
                .ForMember(dest => dest.DoNotAllowSecondaryUsage, opt => opt.Ignore())
                .ForMember(dest => dest.Postcode, opt => opt.MapFrom(source => source.POSTCODE))
                .ForMember(dest => dest.PracticeSoftwareOptOut, opt => opt.Ignore())
                .ForMember(dest => dest.LanraTecOptOut, opt => opt.Ignore())
                .ForMember(dest => dest.State, opt => opt.Ignore())
                .ForMember(dest => dest.Suburb, opt => opt.MapFrom(source => source.CITY))
                .ForMember(dest => dest.Surnames, opt => opt.MapFrom(source => source.SURNAME.Trim()))
                .ForMember(dest => dest.Title, opt => opt.MapFrom(source => source.TITLE))
                .ForMember(dest => dest.WorkPhone, opt => opt.MapFrom(source => source.PHONE_WORK));

            // The patient email mapping picks the most recently created email row with a non-blank
            // address. For example, if a newer row holds "  " and an older row holds "a@b", the
            // older row wins. When no row qualifies, the row is null and this conversion yields an
            // empty string.
            CreateMap<PatientEmail, string>()
                .ConvertUsing(email => email == null ? string.Empty : email.EMAIL_ADDRESS);

            // Drug is ignored, so a mapped medication carries only DRUG_NO as DrugNumber and no
            // drug object. Date is the row's creation stamp.
            CreateMap<Medication, MedicationModel>()
                .ForMember(dest => dest.Date, opt => opt.MapFrom(source => source.Stamp_Created_DateTime))
                .ForMember(dest => dest.Dose, opt => opt.MapFrom(source => source.DOSE))
                .ForMember(dest => dest.Drug, opt => opt.Ignore())
                .ForMember(dest => dest.DrugNumber, opt => opt.MapFrom(source => source.DRUG_NO))
                .ForMember(dest => dest.Frequency, opt => opt.MapFrom(source => source.FREQUENCY))
                .ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.RX_ID))
                .ForMember(dest => dest.Quantity, opt => opt.MapFrom(source => source.QUANTITY));

            // Deleted is always false for a mapped drug. The generic name column GENINT becomes
            // Name, and the trade name is kept separately.
            CreateMap<Azdex, DrugModel>()
                .ForMember(dest => dest.Deleted, opt => opt.MapFrom(source => false))
                .ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.DRUG_NO))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(source => source.GENINT))
                .ForMember(dest => dest.TradeName, opt => opt.MapFrom(source => source.TRADE_NAME));

            // Patient and Practitioner are built through the Patient and Staff maps above, so they
            // follow the same trimming, email and status rules.
            CreateMap<Consultation, ConsultationModel>()
                .ForMember(dest => dest.Date, opt => opt.MapFrom(source => source.STAMP_CREATED_DATETIME))
                .ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.PROGRESS_ID))
                .ForMember(dest => dest.Patient, opt => opt.MapFrom(source => source.Patient))
                .ForMember(dest => dest.Practitioner, opt => opt.MapFrom(source => source.Staff));
        }
    }
}
