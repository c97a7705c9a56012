namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// The audit details of a PHN, as the procedure returns them.
    /// </summary>
    public class PHNDetailModel
    {
        public int    ID                          { get; set; }
        public string PHNName                     { get; set; }
        public string ADGUID                      { get; set; }
    }
}
