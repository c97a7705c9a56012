namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// An alert rule data type.
    /// </summary>
    public class RuleDataTypeModel
    {
        public int Id                          { get; set; }
        public string DataType                 { get; set; }
    }
}
