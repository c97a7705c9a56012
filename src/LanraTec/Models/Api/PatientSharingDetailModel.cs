namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// What a patient has opted out of at a practice.
    /// </summary>
    public class PatientSharingDetailModel
    {
        public bool LanraTecOptOut              { get; set; }
        public bool PracticeSoftwareOptOut      { get; set; }
        public bool DoNotAllowSecondaryUsage    { get; set; }
        public bool DoNotLinkMyData             { get; set; }
    }
}
