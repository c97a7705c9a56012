/*
 * Translates Best Practice database entities into the application's shared models through
 * AutoMapper maps that are registered when the profile is built. Several maps rely on each other.
 * The Patient map picks a PatientEmail, which the PatientEmail-to-string map turns into an
 * address. The Medication map sends the whole record through the Medication-to-DrugModel map. The
 * Consultation map fills its Patient member through the Patient map.
 */
using AutoMapper;
using LanraTec.Data.BestPractice.Entities;
using LanraTec.Models.Data;
using LanraTec.Models.Reference;
using System;
using System.Linq;

namespace LanraTec.Data.BestPractice
{
    public class BestPracticeProfile : Profile
    {
        public BestPracticeProfile()
        {
            // Name joins the trimmed first name and surname with one space, so "  Ann " and " Lee
            // " give "Ann Lee".
            CreateMap<PractitionerDetails, PractitionerModel>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.USERID))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(source =>
                    source.FirstName.Trim() + " " + source.Surname.Trim()
                ));

            // Members set to Ignore keep their default values. Listing them explicitly lets
            // AutoMapper's configuration validation pass, since it requires every destination
            // member to be mapped or ignored.
            CreateMap<Patient, PatientModel>()
                .ForMember(dest => dest.AddressLine1, opt => opt.Ignore())
                .ForMember(dest => dest.AddressLine2, opt => opt.Ignore())
                .ForMember(dest => dest.AddressLine3, opt => opt.Ignore())
                .ForMember(dest => dest.City, opt => opt.Ignore())
                .ForMember(dest => dest.DateOfBirth, opt => opt.MapFrom(source => source.DOB))
                .ForMember(dest => dest.Email, opt => opt.MapFrom(source =>
                    source.Emails.OrderByDescending(email => email.Created)
                        .FirstOrDefault(email =>
                            email.Email != null
                            && !string.IsNullOrEmpty(email.Email.Trim())
                        )
                ))
                .ForMember(dest => dest.Enabled, opt => opt.MapFrom(source => source.PatientStatus == 1))
                .ForMember(dest => dest.BPStatusCode, opt => opt.MapFrom(source => source.PatientStatus))
                .ForMember(dest => dest.MDStatusCode, opt => opt.Ignore())
                .ForMember(dest => dest.FirstNames, opt => opt.MapFrom(source => source.FirstName.Trim()))
                .ForMember(dest => dest.Gender, opt => opt.MapFrom<BestPracticeGenderResolver>())
                .ForMember(dest => dest.HomePhone, opt => opt.MapFrom(source => source.HomePhone))
                .ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.InternalID))
                .ForMember(dest => dest.EID, opt => opt.Ignore())
                .ForMember(dest => dest.KnownAs, opt => opt.Ignore())
                .ForMember(dest => dest.MiddleNames, opt => opt.Ignore())
                .ForMember(dest => dest.MobilePhone, opt => opt.MapFrom(source => source.MobilePhone))
                .ForMember(dest => dest.DoNotLinkMyData, opt => opt.Ignore())
                .ForMember(dest => dest.DoNotAllowSecondaryUsage, opt => opt.Ignore())
                .ForMember(dest => dest.Postcode, opt => opt.Ignore())
                .ForMember(dest => dest.PracticeSoftwareOptOut, opt => opt.MapFrom(source => false))
                .ForMember(dest => dest.LanraTecOptOut, opt => opt.Ignore())
                .ForMember(dest => dest.State, opt => opt.Ignore())
                .ForMember(dest => dest.Suburb, opt => opt.Ignore())
                .ForMember(dest => dest.Surnames, opt => opt.MapFrom(source => source.Surname.Trim()))
                .ForMember(dest => dest.Title, opt => opt.Ignore())
                .ForMember(dest => dest.WorkPhone, opt => opt.Ignore());

            // Converts the email picked in the Patient map to its address; no email becomes an
            // empty string.
            CreateMap<PatientEmail, string>()
                .ConvertUsing(email => email == null ? string.Empty : email.Email);

            // Drug is built from the same Medication row by the DrugModel map below, so DrugNumber
            // and Drug.Id both carry ProductID.
            CreateMap<Medication, MedicationModel>()
                .ForMember(dest => dest.Drug, opt => opt.MapFrom(source => source))
                .ForMember(dest => dest.Date, opt => opt.MapFrom(source => source.Created))
                .ForMember(dest => dest.Dose, opt => opt.MapFrom(source => source.Dose))
                .ForMember(dest => dest.DrugNumber, opt => opt.MapFrom(source => source.ProductID))
                .ForMember(dest => dest.Frequency, opt => opt.MapFrom(source => source.Frequency))
                .ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.RecordID))
                .ForMember(dest => dest.Quantity, opt => opt.MapFrom(source => source.Quantity))
                ;

            // Name and TradeName both take DrugName. Deleted is always false because these rows
            // come from current medication records.
            CreateMap<Medication, DrugModel>()
                .ForMember(dest => dest.Deleted, opt => opt.MapFrom(source => false))
                .ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.ProductID))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(source => source.DrugName))
                .ForMember(dest => dest.TradeName, opt => opt.MapFrom(source => source.DrugName))
                ;

            // Id comes from VisitID and Date from Created. Patient is converted by the Patient map
            // above, which brings in its email selection rule.
            CreateMap<Consultation, ConsultationModel>()
                .ForMember(dest => dest.Date, opt => opt.MapFrom(source => source.Created))
                .ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.VisitID))
                .ForMember(dest => dest.Patient, opt => opt.MapFrom(source => source.Patient))
                .ForMember(dest => dest.Practitioner, opt => opt.MapFrom(source => source.USER))
                ;
        }
    }
}
