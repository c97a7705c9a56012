using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// ATC drug code, referenced by alert and report medications.
    /// </summary>
    [Table("Ref.ATCCode")]
    public class ATCCode
    {
        /// <summary>
        /// Collections start empty so children can be added without a null check.
        /// </summary>
        public ATCCode()
        {
            AlertMedications = new HashSet<AlertMedication>();
            ReportMedications = new HashSet<ReportMedication>();
        }

        public int ID { get; set; }

        public string Code { get; set; }

        public string DrugName { get; set; }

        public virtual ICollection<AlertMedication> AlertMedications { get; set; }

        public virtual ICollection<ReportMedication> ReportMedications { get; set; }
    }
}
