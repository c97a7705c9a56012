/*
 * Identifies one inactive row by its id alone.
 */
namespace LanraTec.Data.Api.Entities {
    public class InactiveRowDetail {
        public int ID { get; set; }
    }
}
