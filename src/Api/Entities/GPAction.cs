/*
 * Read model for a GP action, bound by Table to [dbo].[vwGetGpActions]. It holds default and
 * incorrect-recipient flags and the required action text, which ToString returns.
 */
namespace LanraTec.Data.Api.Entities {
  using System;
  using System.ComponentModel;
  using System.ComponentModel.DataAnnotations;
  using System.ComponentModel.DataAnnotations.Schema;
  using LanraTec.Data.Attributes;

  [Table("[dbo].[vwGetGpActions]")]
  public class GPAction {

    [DisplayName("Id"), Key, Required]
    public int ID { get; set; }

    /// <summary>
    /// Both flags are nullable, so null is a third state beside true and false.
    /// </summary>
    [DisplayName("Default")]
    public bool? IsDefault { get; set; }

    [DisplayName("Incorrect Recipient")]
    public bool? IncorrectRecipient { get; set; }

    [DisplayName("Action"), Required, Unicode(false)]
    public string Action { get; set; }

    public override string ToString() {
      return Action;
    }
  }
}
