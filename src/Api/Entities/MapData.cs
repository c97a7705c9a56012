/*
 * Case count for one area code, with decimal map coordinates.
 */
namespace LanraTec.Data.Api.Entities {
  public class MapData {
    public int Code { get; set; }
    public int Cases { get; set; }
    public decimal Longitude { get; set; }
    public decimal Latitude { get; set; }
  }
}
