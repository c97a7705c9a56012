using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Class name lacks the final "s" but maps to Ref.ReportDiagnosis through the Table attribute.
    /// </summary>
    [Table("Ref.ReportDiagnosis")]
    public class ReportDiagnosi
    {
        public int ID { get; set; }

        /// <summary>
        /// Foreign keys for the Report and ICPCCode navigations below.
        /// </summary>
        public int ReportID { get; set; }

        public int ICPCCodeID { get; set; }

        public virtual Report Report { get; set; }

        public virtual ICPCCode ICPCCode { get; set; }
    }
}
