namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A report medication (ATC code for a report); an Id of 0 means a new row.
    /// </summary>
    public class ReportMedicationModel
    {
        public int    Id                          { get; set; }
        public int    ReportID                    { get; set; }
        public string ATCCode                     { get; set; }
        public int    DrugClassificationID        { get; set; }
    }
}
