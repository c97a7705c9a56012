/*
 * Wraps a dashboard's content in one required string. ToString returns that whole content rather
 * than a short label.
 */
namespace LanraTec.Data.Api.Entities {
  using LanraTec.Data.Attributes;
  
  using System.ComponentModel;
  using System.ComponentModel.DataAnnotations;
  using System.ComponentModel.DataAnnotations.Schema;

  public class DashboardData {
    [DisplayName("Content"), Required, Unicode(false)]
    public string DashboardHTML { get; set; }

    public override string ToString() {
      return DashboardHTML;
    }
  }
}
