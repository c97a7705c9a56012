/*
 * Holds one PHN, bound by Table to [dbo].[PHN]: a key, a required name and AD group id, and a
 * nullable deleted flag. ToString returns PHNName.
 */
namespace LanraTec.Data.Api.Entities {
  using System.ComponentModel;
  using System.ComponentModel.DataAnnotations;
  using System.ComponentModel.DataAnnotations.Schema;
  using LanraTec.Data.Attributes;

  [Table("[dbo].[PHN]")]
  public class Phn {

    [DisplayName("AD Group ID"), Required]
    public string ADGUID { get; set; }

    [DisplayName("Id"), Key, Required]
    public int ID { get; set; }

    [DisplayName("Deleted")]
    public bool? IsDeleted { get; set; }

    [DisplayName("Name"), Required, Unicode(false)]
    public string PHNName { get; set; }

    public override string ToString() {
      return PHNName;
    }
  }
}
