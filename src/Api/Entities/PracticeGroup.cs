/*
 * Practice group lookup that holds a key and a required, non-empty group name.
 */
namespace LanraTec.Data.Api.Entities {
  using System.ComponentModel.DataAnnotations;
  using System.ComponentModel.DataAnnotations.Schema;

  public class PracticeGroup {
    [Key, Required]
    public int ID { get; set; }

    [Required]
    public string GroupName { get; set; }
  }
}
