namespace LanraTec.Data.Api.Entities {
  using System;
  using System.ComponentModel;
  using System.ComponentModel.DataAnnotations;
  using System.ComponentModel.DataAnnotations.Schema;
  using LanraTec.Data.Attributes;

  /// <summary>
  /// Adds the frequency settings. Its ReportTypeID redeclares the base property and stores
  /// into it, so a read through a Report reference gets the same value.
  /// </summary>
  public class ReportConfiguration : Report {
    [DisplayName("Frequency"), Required, Unicode(false)]
    public string Frequency { get; set; }

    [DisplayName("Frequency Id"), Required]
    public int ReportFrequencyID { get; set; }

    [DisplayName("Type Id"), Required]
    public new int ReportTypeID { get { return base.ReportTypeID; } set { base.ReportTypeID = value; } }
  }
}
