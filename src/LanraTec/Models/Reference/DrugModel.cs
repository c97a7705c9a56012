namespace LanraTec.Models.Reference
{
    using System;

    /// <summary>
    /// A drug from the practice software's drug reference.
    /// </summary>
    public class DrugModel
    {
        public int    Id                          { get; set; }
        public string Name                        { get; set; }
        public string TradeName                   { get; set; }
        public bool   Deleted                     { get; set; }
    }
}
