/*
 * Holds a dashboard's key and its required name. Required rejects null, empty and whitespace-only
 * names, and ToString returns the name.
 */
namespace LanraTec.Data.Api.Entities {
  using System.ComponentModel;
  using System.ComponentModel.DataAnnotations;
  using System.ComponentModel.DataAnnotations.Schema;
  using LanraTec.Data.Attributes;

  public class Dashboard {
    [DisplayName("Id"), Key, Required]
    public int DashboardID { get; set; }

    [DisplayName("Name"), Required, Unicode(false)]
    public string DashboardName { get; set; }

    public override string ToString() {
      return DashboardName;
    }
  }
}
