/*
 * Chart payload that holds headings, data and colour as strings, with a total case count.
 */
namespace LanraTec.Data.Api.Entities {
  public class ChartData {
    public string Headings { get; set; }
    public string Data { get; set; }
    public string Colour { get; set; }
    public int TotalCases { get; set; }
  }
}
