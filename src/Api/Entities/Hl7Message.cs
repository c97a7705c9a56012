/*
 * Carries an HL7 payload together with the country it belongs to, and both are required. ToString
 * returns the full payload string, not the country.
 */
namespace LanraTec.Data.Api.Entities {
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LanraTec.Data.Attributes;

  public class Hl7Message {
    [DisplayName("Country"), Required, Unicode(false)]
    public string Country { get; set; }

    [DisplayName("HL7 Payload"), Required, Unicode(false)]
    public string HL7Payload { get; set; }

    public override string ToString() {
      return HL7Payload;
    }
  }
}
