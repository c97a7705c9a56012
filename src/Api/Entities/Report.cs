/*
 * Holds one report: a required title, description and keywords, and a type, priority and group
 * each held as an id with its text. It also carries optional text and colour, a deleted flag and
 * audit fields. ToString returns ReportTitle.
 */
namespace LanraTec.Data.Api.Entities {
  using System;
  using System.ComponentModel;
  using System.ComponentModel.DataAnnotations;
  using System.ComponentModel.DataAnnotations.Schema;
  using LanraTec.Data.Attributes;

  public class Report {
    [DisplayName("Description"), Required, Unicode(false)]
    public string ReportDescription { get; set; }

    [DisplayName("Text"), Unicode(false)]
    public string ReportText { get; set; }

    [DisplayName("Colour"), Unicode(false)]
    public string Colour { get; set; }

    /// <summary>
    /// The key is an int and so never null, which means Required never fails here and 0 passes
    /// validation.
    /// </summary>
    [DisplayName("Id"), Key, Required]
    public int ReportID { get; set; }

    [DisplayName("Title"), Required, Unicode(false)]
    public string ReportTitle { get; set; }

    public bool? IsDeleted { get; set; }

    /// <summary>
    /// ReportConfiguration redeclares ReportTypeID over this property.
    /// </summary>
    [DisplayName("Type"), Required]
    public int ReportTypeID { get; set; }

    [DisplayName("Type Description"), Required, Unicode(false)]
    public string Type { get; set; }

    [DisplayName("Priority"), Required]
    public int ReportPriorityID { get; set; }

    [DisplayName("Priority Name"), Required, Unicode(false)]
    public string Priority { get; set; }

    [DisplayName("Priority Description"), Required, Unicode(false)]
    public string PriorityDescription { get; set; }

    /// <summary>
    /// The group id is required, but its name and description carry no Required attribute, so they
    /// may be null.
    /// </summary>
    [DisplayName("Group"), Required]
    public int ReportGroupID { get; set; }

    [DisplayName("Group Name")]
    public string Group { get; set; }

    [DisplayName("Group Description")]
    public string GroupDescription { get; set; }

    [DisplayName("Keywords"), Required, Unicode(false)]
    public string Keywords { get; set; }

    [DisplayName("Created By")]
    public string CreatedBy { get; set; }

    [DisplayName("Created")]
    public DateTime CreatedDate { get; set; }

    [DisplayName("Updated By")]
    public string UpdatedBy { get; set; }

    /// <summary>
    /// Nullable, unlike CreatedDate, so an unset update stamp is null while an unset creation stamp
    /// is DateTime.MinValue.
    /// </summary>
    [DisplayName("Updated")]
    public DateTime? UpdatedDate { get; set; }

    public override string ToString() {
      return ReportTitle;
    }
  }
}
