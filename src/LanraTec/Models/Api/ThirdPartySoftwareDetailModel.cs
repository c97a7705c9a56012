namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A third-party software used by a component, with its licence.
    /// </summary>
    public class ThirdPartySoftwareDetailModel
    {
        public string Name                        { get; set; }
        public string Version                     { get; set; }
        public int    LicenseDetailID             { get; set; }
    }
}
