namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// An EDC impact level from the reference data.
    /// </summary>
    public class EDCImpactCodeModel
    {
        public int    ID                          { get; set; }
        public string Code                        { get; set; }
        public bool?  IsDeleted                   { get; set; }
    }
}
