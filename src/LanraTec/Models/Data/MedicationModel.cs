namespace LanraTec.Models.Data
{
    using System;
    using LanraTec.Models.Reference;

    /// <summary>
    /// A prescribed medication from the practice software.
    /// </summary>
    public class MedicationModel
    {
        public int       Id                          { get; set; }
        public DateTime  Date                        { get; set; }
        public int       DrugNumber                  { get; set; }
        public DrugModel Drug                        { get; set; }
        public string    Dose                        { get; set; }
        /// <summary>
        /// Text: Best Practice stores a number, Medical Director text.
        /// </summary>
        public string    Frequency                   { get; set; }
        /// <summary>
        /// Text: Best Practice stores a number, Medical Director text.
        /// </summary>
        public string    Quantity                    { get; set; }
    }
}
