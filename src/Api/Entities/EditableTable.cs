/*
 * Describes an editable table: a key, a required title, description and action name, audit fields
 * and a nullable deleted flag. ToString returns Title.
 */
namespace LanraTec.Data.Api.Entities {
  using System;

  using System.ComponentModel;
  using System.ComponentModel.DataAnnotations;

  public class EditableTable {
    
    [DisplayName("Id"), Key, Required]
    public int GCPHNID { get; set; }

    [DisplayName("Title"), Required]
    public string Title { get; set; }

    [Required]
    public string Description { get; set; }

    [Required]
    public string ActionName { get; set; }

    public string CreatedBy { get; set; }

    /// <summary>
    /// Not nullable, so an unset value reads as DateTime.MinValue, while UpdatedDate can be null.
    /// </summary>
    public DateTime CreatedDate { get; set; }

    public string UpdatedBy { get; set; }

    public DateTime? UpdatedDate { get; set; }

    public bool? IsDeleted { get; set; }

    public override string ToString() {
      return Title;
    }
  }
}
