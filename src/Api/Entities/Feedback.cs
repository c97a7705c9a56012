/*
 * Holds one feedback entry: a key, a date, free-text details, a URL, and the user's name and role.
 */
namespace LanraTec.Data.Api.Entities {
  using System;

  using System.ComponentModel.DataAnnotations;

  /// <summary>
  /// The Obsolete attribute makes each use of this class raise a compiler warning, not an error.
  /// </summary>
  [Obsolete("Use new [PS].[Feedback] instead")]
  public class Feedback {
    [Key, Required]
    public int GCPHNID { get; set; }

    public DateTime Date { get; set; }

    public string Details { get; set; }

    public string URL { get; set; }

    public string UserName { get; set; }

    public string UserRole { get; set; }
  }
}
