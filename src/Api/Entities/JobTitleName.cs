/*
 * Job title lookup row that holds a key and the description text.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities {
  public class JobTitleName {
    [Key]
    public int GCPHNID { get; set; }

    public string JobTitleDescription { get; set; }
  }
}
