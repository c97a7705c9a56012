namespace LanraTec.Models.Data
{
    using System;

    /// <summary>
    /// A consultation from the practice software, with its patient and practitioner.
    /// </summary>
    public class ConsultationModel
    {
        public int               Id                          { get; set; }
        public DateTime          Date                        { get; set; }
        public PatientModel      Patient                     { get; set; }
        public PractitionerModel Practitioner                { get; set; }
    }
}
