/*
 * Wraps a report's content in one required string, which ToString returns in full.
 */
namespace LanraTec.Data.Api.Entities {
using LanraTec.Data.Attributes;

using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

  public class ReportData {
    [DisplayName("Content"), Required]
    public string ReportContent { get; set; }

    public override string ToString() {
      return ReportContent;
    }
  }
}
