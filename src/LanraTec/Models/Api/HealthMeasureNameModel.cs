namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A health measure, outbreak or population document in a list of names.
    /// </summary>
    public class HealthMeasureNameModel
    {
        public int    ID                          { get; set; }
        public string Name                        { get; set; }
    }
}
