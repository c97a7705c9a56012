namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// An ACG EDC classification sent to create or update one; an Id of 0 means a new row.
    /// </summary>
    public class ACGEDCClassificationModel
    {
        public int    Id                          { get; set; }
        public string Classification              { get; set; }
    }
}
