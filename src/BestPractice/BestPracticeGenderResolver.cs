/*
 * Maps a patient's numeric sex code to a gender label for PatientModel during AutoMapper mapping.
 */
using AutoMapper;
using LanraTec.Data.BestPractice.Entities;
using LanraTec.Models.Data;

namespace LanraTec.Data.BestPractice
{
    public class BestPracticeGenderResolver : IValueResolver<Patient, PatientModel, string>
    {
        /// <summary>
        /// Ignores the existing destination gender value; the result depends only on
        /// source.SexCode.
        /// </summary>
        public string Resolve(Patient source, PatientModel destination, string gender, ResolutionContext context)
        {
            switch (source.SexCode)
            {
                case 1:
                    return "Female";
                case 2:
                    return "Male";
                // Any other code, such as 0 or 3, gives "Unknown".
                default:
                    return "Unknown";
            }
        }
    }
}
