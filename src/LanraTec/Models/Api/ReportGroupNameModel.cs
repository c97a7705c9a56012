namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A report group in a list of names.
    /// </summary>
    public class ReportGroupNameModel
    {
        public int    ID                          { get; set; }
        public string Name                        { get; set; }
        public string Description                 { get; set; }
        public bool?  IsDeleted                   { get; set; }
    }
}
