/*
 * Holds one extracted row's id and the time it was last updated.
 */
using System;

namespace LanraTec.Data.Api.Entities {
  public class ExtractedRowDetail {
    public int ID { get; set; }
    public DateTime Updated { get; set; }
  }
}
