/*
 * Counts of high-risk patients and symptomatic cases for one area code, with decimal map
 * coordinates.
 */
namespace LanraTec.Data.Api.Entities {
  public class OutbreakMapData {
    public int Code { get; set; }
    public int HighRiskPatients { get; set; }
    public int SymptomaticCases { get; set; }
    public decimal Longitude { get; set; }
    public decimal Latitude { get; set; }
  }
}
