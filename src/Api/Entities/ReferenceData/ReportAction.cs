using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Action a GP can take on a report.
    /// </summary>
    [Table("Ref.ReportAction")]
    public class ReportAction
    {
        public int ID { get; set; }

        public string Action { get; set; }
    }
}
