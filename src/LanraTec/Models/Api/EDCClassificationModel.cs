namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// An EDC classification from the reference data.
    /// </summary>
    public class EDCClassificationModel
    {
        public int    ID                          { get; set; }
        public string Classification              { get; set; }
        public bool?  IsDeleted                   { get; set; }
    }
}
