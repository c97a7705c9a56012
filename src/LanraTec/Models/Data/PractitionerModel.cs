namespace LanraTec.Models.Data
{
    using System;

    /// <summary>
    /// A practitioner from the practice software.
    /// </summary>
    public class PractitionerModel
    {
        public int    Id                          { get; set; }
        public string Name                        { get; set; }
    }
}
