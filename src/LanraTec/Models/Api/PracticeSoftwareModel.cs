namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A practice software package.
    /// </summary>
    public class PracticeSoftwareModel
    {
        public int ID                          { get; set; }
        public string PackageName              { get; set; }
    }
}
