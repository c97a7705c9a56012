namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A dashboard and its content.
    /// </summary>
    public class DashboardModel
    {
        public int    Id                          { get; set; }
        public string Name                        { get; set; }
        public string Content                     { get; set; }
    }
}
