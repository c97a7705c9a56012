/*
 * Notification message text tied to a record id, an EID string and a GPID.
 */
namespace LanraTec.Data.Api.Entities {
  public class MedicationSafetyNotificationMessageDetail {
    public int ID { get; set; }
    public string EID { get; set; }
    public int GPID { get; set; }
    public string NotificationMessage { get; set; }
  }
}
