namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A report type in a list of names.
    /// </summary>
    public class ReportTypeNameModel
    {
        public int    ID                          { get; set; }
        public string Type                        { get; set; }
        public bool?  IsDeleted                   { get; set; }
    }
}
