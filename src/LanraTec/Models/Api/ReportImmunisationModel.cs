namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A report immunisation; an Id of 0 means a new row.
    /// </summary>
    public class ReportImmunisationModel
    {
        public int    Id                           { get; set; }
        public int    ReportID                     { get; set; }
        public int    ImmunisationClassificationID { get; set; }
        public string TypeName                     { get; set; }
    }
}
