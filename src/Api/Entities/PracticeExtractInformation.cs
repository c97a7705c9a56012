/*
 * Holds the time a practice extract last ran.
 */
using System;

namespace LanraTec.Data.Api.Entities {
  public class PracticeExtractInformation {
    public DateTime LastRun { get; set; }
  }
}
