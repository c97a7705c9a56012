namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A report priority in a list of names.
    /// </summary>
    public class ReportPriorityNameModel
    {
        public int    ID                          { get; set; }
        public string Priority                    { get; set; }
        public bool?  IsDeleted                   { get; set; }
    }
}
