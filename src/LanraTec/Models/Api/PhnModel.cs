namespace LanraTec.Models.Api
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A PHN; its dashboards, practices and full name are filled in by the caller.
    /// </summary>
    public class PhnModel
    {
        public int                  Id                          { get; set; }
        public string               Name                        { get; set; }
        public string               FullName                    { get; set; }
        public string               GraphID                     { get; set; }
        public List<DashboardModel> Dashboards                  { get; set; }
        public List<PracticeModel>  Practices                   { get; set; }
    }
}
