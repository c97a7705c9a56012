/*
 * Converts a patient's GENDER_CODE into the gender text for PatientModel as an AutoMapper value
 * resolver, using only the source and ignoring the destination and current value.
 */
using AutoMapper;
using LanraTec.Data.MedicalDirector.Entities;
using LanraTec.Models.Data;
using LanraTec.Models.Extraction;

namespace LanraTec.Data.MedicalDirector
{
    /// <summary>
    /// MedicalDirector Gender Converter
    /// </summary>
    public class MedicalDirectorGenderResolver : IValueResolver<Patient, PatientModel, string>
    {
        public string Resolve(Patient source, PatientModel destination, string gender, ResolutionContext context)
        {
            // Trimming and lowercasing first means " M" and "m" both give "Male"; any other code,
            // such as "u", gives "Unknown".
            switch (source.GENDER_CODE.Trim().ToLowerInvariant())
            {
                case "m":
                    return "Male";
                case "f":
                    return "Female";
                default:
                    return "Unknown";
            }
        }
    }
}
