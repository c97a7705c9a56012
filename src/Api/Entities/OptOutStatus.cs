/*
 * Wraps a patient opt-out status as a required int. ToString gives its plain number text, so a
 * status of 2 becomes "2".
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities {
  public class OptOutStatus {
    [DisplayName("Opt Out Status")]
    [Required]
    public int PatientOptOutStatus { get; set; }

    public override string ToString() {
      return PatientOptOutStatus.ToString();
    }
  }

}
