/*
 * Practice software lookup that holds a key and a required package name.
 */
namespace LanraTec.Data.Api.Entities {
  using System.ComponentModel.DataAnnotations;
  using System.ComponentModel.DataAnnotations.Schema;

  public class PracticeSoftware {
    [Key, Required]
    public int ID { get; set; }

    [Required]
    public string PackageName { get; set; }
  }
}
