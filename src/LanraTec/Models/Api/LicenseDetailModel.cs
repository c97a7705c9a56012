namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// The licence of a third-party software component.
    /// </summary>
    public class LicenseDetailModel
    {
        public int    ID                          { get; set; }
        public string Version                     { get; set; }
        public string LicenseTerms                { get; set; }
    }
}
