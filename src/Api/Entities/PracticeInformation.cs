/*
 * Read model bound by Table to vwPracticeInformation that describes one practice. It holds the
 * abbreviation, organisation and package names, software, group, post code, PHN id, AD group id,
 * an encrypted id and an audit-extract flag. ToString returns OrganisationName.
 */
namespace LanraTec.Data.Api.Entities {
  using System.ComponentModel;
  using System.ComponentModel.DataAnnotations;
  using System.ComponentModel.DataAnnotations.Schema;
  using LanraTec.Data.Attributes;

  [Table("vwPracticeInformation")]
  public class PracticeInformation {
    /// <summary>
    /// StringLength(20) fails validation above 20 characters, so a 21-character abbreviation is
    /// rejected, and Required also rejects empty text.
    /// </summary>
    [DisplayName("Abbreviation"), Required, StringLength(20), Unicode(false)]
    public string Abbreviation { get; set; }

    [DisplayName("AD Group ID")]
    public string ADGUID { get; set; }

    [DisplayName("PHN Id")]
    public int PHNID { get; set; }

    [DisplayName("Organisation Name"), Required]
    [Unicode(false)]
    public string OrganisationName { get; set; }

    [DisplayName("Package Name"), Required, Unicode(false), StringLength(255)]
    public string PackageName { get; set; }

    [DisplayName("Practice Id"), Key, Required]
    public int PracticeID { get; set; }

    public string EncryptedID { get; set; }

    public bool AuditExtract { get; set; }

    [DisplayName("Practice Software"), Required]
    public int PracticeSoftwareID { get; set; }

    /// <summary>
    /// Nullable, so a practice may have no group, unlike the required software id.
    /// </summary>
    [DisplayName("Practice Group")]
    public int? PracticeGroupID { get; set; }

    [DisplayName("Post Code")]
    public int PostCodeID { get; set; }

    [DisplayName("Post Code")]
    public string PostCode { get; set; }

    public override string ToString() {
      return OrganisationName;
    }
  }
}
