namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// An ACG EDC code sent to create or update one; an Id of 0 means a new row.
    /// </summary>
    public class ACGEDCCodeModel
    {
        public int    Id                          { get; set; }
        public string Code                        { get; set; }
        public int    EDCClassificationID         { get; set; }
    }
}
