/*
 * Read model for an available report, bound by Table to [Reports].[vwAvailableReports]. It carries
 * a title, a description, optional text, and the type as both an id and a name.
 */
namespace LanraTec.Data.Api.Entities {
  using System;
  using System.ComponentModel;
  using System.ComponentModel.DataAnnotations;
  using LanraTec.Data.Attributes;
  
  using System.ComponentModel.DataAnnotations.Schema;

  [Table("[Reports].[vwAvailableReports]")]
  public class AvailableReport {
    [DisplayName("Id"), Key, Required]
    public int ID { get; set; }

    [DisplayName("Description"), Required, Unicode(false)]
    public string ReportDescription { get; set; }

    [Unicode(false)]
    public string ReportText { get; set; }

    [DisplayName("Title"), Required, Unicode(false)]
    public string ReportTitle { get; set; }

    public int ReportTypeID { get; set; }

    [DisplayName("Type"), Required, Unicode(false)]
    public string Type { get; set; }

    /// <summary>
    /// Returns the required ReportTitle, so a report shows up by its title in lists.
    /// </summary>
    public override string ToString() {
      return ReportTitle;
    }
  }
}
