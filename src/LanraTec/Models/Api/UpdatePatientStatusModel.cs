namespace LanraTec.Models.Api
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The statuses of a practice's patients to store.
    /// </summary>
    public class UpdatePatientStatusModel
    {
        public int                            PracticeID                  { get; set; }
        public List<PatientStatusDetailModel> Patients                    { get; set; }
    }
}
