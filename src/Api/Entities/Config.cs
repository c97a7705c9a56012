/*
 * Configuration row keyed by GCPHNID that holds the required feedback recipient. ToString returns
 * the recipient as the record's display text.
 */
namespace LanraTec.Data.Api.Entities {
  using System.ComponentModel.DataAnnotations;
  using System.ComponentModel.DataAnnotations.Schema;
  using LanraTec.Data.Attributes;

  public class Config {
    [Key, Required]
    public int GCPHNID { get; set; }

    [Required, Unicode(false)]
    public string FeedbackRecipient { get; set; }

    public override string ToString() {
      return FeedbackRecipient;
    }
  }
}
