using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// ICPC-2 code, referenced by alert diagnoses, health measures and report diagnoses.
    /// </summary>
    [Table("Ref.ICPCCode")]
    public class ICPCCode
    {
        /// <summary>
        /// Collections start empty so children can be added without a null check.
        /// </summary>
        public ICPCCode()
        {
            AlertDiagnosis = new HashSet<AlertDiagnosi>();
            HealthMeasureICPCs = new HashSet<HealthMeasureICPC>();
            ReportDiagnosis = new HashSet<ReportDiagnosi>();
        }

        public int ID { get; set; }

        /// <summary>
        /// Fixed-length char column, so values read back padded.
        /// </summary>
        public string Grouper { get; set; }

        public string DocleCode { get; set; }

        public int TermID { get; set; }

        public string Description { get; set; }

        public string ICPC { get; set; }

        public int ICPCClassificationID { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public bool? IsDeleted { get; set; }

        public virtual ICollection<AlertDiagnosi> AlertDiagnosis { get; set; }

        public virtual ICollection<HealthMeasureICPC> HealthMeasureICPCs { get; set; }

        public virtual ICollection<ReportDiagnosi> ReportDiagnosis { get; set; }
    }
}
