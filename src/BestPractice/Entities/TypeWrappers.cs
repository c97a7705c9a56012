/*
 * Defines the entity classes that map tables of a clinical database through data annotations. Each
 * class has a database-generated key, and most carry an InternalID that refers to a patient, plus
 * Updated and Created timestamps. Some classes link to others through ForeignKey navigation
 * properties: Medication, Consultation and VisitReason to Patient, Patient to its PatientEmail
 * rows, MBSBilled to PatientVisit, PathologyResult to PathologyRequest, and Consultation to
 * PractitionerDetails. A few classes also derive values from stored columns, such as a combined
 * appointment date-time, display strings and an HL7-style name.
 */
using LanraTec.Data.Attributes;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.BestPractice.Entities
{
    /// <summary>
    /// Keeps the appointment's day and its time of day in two columns, and rebuilds the full moment
    /// through AppointmentDateTime.
    /// </summary>
    [Table("Appointments")]
    public class AppointmentDateRecord
    {
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int RecordID { get; set; }
        public int InternalID { get; set; }
        public DateTime Updated { get; set; }

        public DateTime AppointmentDate { get; set; }
        /// <summary>
        /// Read as a millisecond offset from AppointmentDate. For example, 34,200,000 stands for 9
        /// h 30 min.
        /// </summary>
        public int AppointmentTime { get; set; }

        /// <summary>
        /// A get-only computed value with no column of its own. If AppointmentDate still holds a
        /// time part, the offset is added on top of it. AddMilliseconds throws
        /// ArgumentOutOfRangeException if the sum falls outside the DateTime range.
        /// </summary>
        public DateTime AppointmentDateTime
        {
            get
            {
                return AppointmentDate.AddMilliseconds(AppointmentTime);
            }
        }
    }

    [Table("Reactions")]
    public class AllergicReactionRecord
    {

        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int RecordID { get; set; }
        public int InternalID { get; set; }
        public DateTime Updated { get; set; }
        /// <summary>
        /// The setter is internal, so code outside this assembly can read Created but not assign
        /// it. Every Created property below with an internal setter works the same way.
        /// </summary>
        public DateTime Created { get; internal set; }
    }
    
    /// <summary>
    /// A drug record keyed by DRUG_NO. It has a generic name and a trade name, and ToString picks
    /// between them for display.
    /// </summary>
    [Table ("BPS_CurrentRX")]
    public class Azdex
    {
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int DRUG_NO { get; set; }

        [StringLength(250)]
        [Unicode(false)]
        public string GENINT { get; set; }

        [StringLength(69)]
        [Unicode(false)]
        public string TRADE_NAME { get; set; }

        /// <summary>
        /// Returns GENINT unless it is null or empty, and otherwise returns TRADE_NAME. A GENINT
        /// made only of whitespace is still returned. If both names are null, the result is null.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(GENINT))
            {
                return TRADE_NAME;
            }

            return GENINT;
        }
    }

    [Table("PastHistory")]
    public class ClinicalHistory
    {
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int RecordID { get; set; }
        public int InternalID { get; set; }
        public DateTime Updated { get; set; }
        public DateTime Created { get; internal set; }
    }

    [Table ("CORRESPONDENCEIN")]
    public class Document
    {
        public DateTime Created { get; internal set; }
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int DocumentID { get; set; }
        public int InternalID { get; set; }
        public DateTime Updated { get; set; }
    }

    [Table("Immunisations")]
    public class Immunisation
    {

        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int RecordID { get; set; }
        public int InternalID { get; set; }
        public DateTime Updated { get; set; }

        public DateTime Created { get; internal set; }
    }

    [Table("Services")]
    public class MBSBilled
    {
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ServiceID { get; set; }
        /// <summary>
        /// Foreign key for the PatientVisit navigation below. Its value must match the InvoiceID
        /// key of a row in Invoices.
        /// </summary>
        public int InvoiceID { get; set; }
        [ForeignKey("InvoiceID")]
        public virtual PatientVisit PatientVisit { get; set; }

        public DateTime Updated { get; set; }
        public DateTime Created { get; internal set; }
    }

    [Table("CurrentRX")]
    public class Medication
    {
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int RecordID { get; set; }
        public int ProductID { get; set; }
        public string DrugName { get; set; }

        /// <summary>
        /// Holds the patient key and also serves as the foreign key for the Patient navigation.
        /// </summary>
        public int InternalID { get; set; }
        [ForeignKey("InternalID")]
        public virtual Patient Patient { get; set; }

        public int CreatedBy { get; set; }
        
        /// <summary>
        /// Nullable, so a row with no deletion date stores null here.
        /// </summary>
        public DateTime? DELETIONDATE { get; internal set; }

        public DateTime Updated { get; set; }
        public int Frequency { get; internal set; }
        public DateTime Created { get; internal set; }

        public string Dose { get; internal set; }
        public int Quantity { get; internal set; }
    }

    [Table("Visits")]
    public class Consultation
    {
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int VisitID { get; set; }
        /// <summary>
        /// Required foreign key to Patient.InternalID, used by the Patient navigation.
        /// </summary>
        [Required]
        public int InternalID { get; set; }

        [ForeignKey("InternalID")]
        public virtual Patient Patient { get; set; }

        /// <summary>
        /// Foreign key to PractitionerDetails.USERID through the USER navigation.
        /// </summary>
        public int USERID { get; set; }

        [ForeignKey("USERID")]
        public virtual PractitionerDetails USER { get; set; }

        /// <summary>
        /// Nullable here, while most entities in this file declare Updated as a non-null DateTime.
        /// </summary>
        public DateTime? Updated { get; set; }
        public DateTime Created { get; internal set; }
    }

    [Table("ReportPaths")]
    public class ReportingPath
    {
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int RecordID { get; set; }

        public DateTime? Updated { get; set; }

        [StringLength(15)]
        [Unicode(false)]
        public string Computer { get; set; }

        [StringLength(1024)]
        [Unicode(false)]
        public string ReportPath { get; set; }

        /// <summary>
        /// Stored as a plain int, with no enum or range check in this class.
        /// </summary>
        public int RecordStatus { get; set; }

        /// <summary>
        /// Returns ReportPath as it is, so it can be null when no path is stored.
        /// </summary>
        public override string ToString()
        {
            return ReportPath;
        }
    }

    [Table("Observations")]
    public class Observation
    {
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int RecordID { get; set; }
        public int InternalID { get; set; }
        public DateTime Updated { get; set; }

        public DateTime Created { get; internal set; }
    }

    [Table("Births")]
    public class Birth
    {
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int RecordID { get; set; }
        /// <summary>
        /// Rows here are tied to Child_ID instead of an InternalID field.
        /// </summary>
        public int Child_ID { get; set; }
        public DateTime Updated { get; set; }

        public DateTime Created { get; internal set; }
    }

    [Table("Investigations")]
    public class PathologyRequest
    {
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ReportID { get; set; }
        public int InternalID { get; set; }
        public DateTime Updated { get; set; }
        public DateTime Created { get; internal set; }
    }

    [Table("ReportValues")]
    public class PathologyResult
    {
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int RecordID { get; set; }
        /// <summary>
        /// Foreign key to the ReportID key of PathologyRequest, which lets each result row reach
        /// its request.
        /// </summary>
        public int ReportID { get; set; }

        [ForeignKey("ReportID")]
        public virtual PathologyRequest PathologyRequest { get; set; }

        public DateTime Updated { get; set; }
        public DateTime Created { get; internal set; }
    }

    [Table("MessagingPath")]
    public class MessagingPath
    {
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int RecordID { get; set; }

        public DateTime? Updated { get; set; }
        /// <summary>
        /// Kept as a raw int, with no checking inside this class.
        /// </summary>
        public int PathType { get; set; }
        [StringLength(50)]
        [Unicode(false)]
        public string Computer { get; set; }

        [StringLength(1024)]
        [Unicode(false)]
        public string FilePath { get; set; }

        public int RecordStatus { get; set; }

        /// <summary>
        /// Returns FilePath directly, including null.
        /// </summary>
        public override string ToString()
        {
            return FilePath;
        }
    }

    [Table("Patients")]
    public class Patient
    {
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int InternalID { get; set; }

        /// <summary>
        /// With ForeignKey on a collection, "InternalID" names the property on PatientEmail that
        /// points back to this patient.
        /// </summary>
        [ForeignKey("InternalID")]
        public virtual System.Collections.Generic.ICollection<PatientEmail> Emails { get; set; }

        public DateTime? Updated { get; set; }

        public int PatientStatus { get; set; }

        public int SexCode { get; set; }

        /// <summary>
        /// Name and phone setters are internal, so they can be assigned only within this assembly.
        /// </summary>
        public string Surname { get; internal set; }
        public string MobilePhone { get; internal set; }
        public string HomePhone { get; internal set; }
        public string FirstName { get; internal set; }
        /// <summary>
        /// Nullable, so a patient may have no recorded date of birth.
        /// </summary>
        public DateTime? DOB { get; set; }
    }

    [Table("PapSmears")]
    public class PapSmear
    {
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int RecordID{ get;set; }
        public int InternalID{ get; set; }
        public DateTime Updated { get; set; }
        public DateTime Created { get; internal set; }
    }

    [Table("Invoices")]
    public class PatientVisit
    {
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int InvoiceID { get; set; }
        public int InternalID { get; set; }
        public DateTime Updated { get; set; }
        public DateTime Created { get; internal set; }
    }

    [Table("USERS")]
    public class PractitionerDetails
    {
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int USERID { get; set; }

        [StringLength(30)]
        [Unicode(false)]
        public string FirstName { get; set; }

        public int GROUPCODE { get; set; }

        [StringLength(100)]
        [Unicode(false)]
        public string Surname { get; set; }

        public int RecordStatus { get; set; }
        public DateTime? Updated { get; set; }

        /// <summary>
        /// Orders the name as surname, then a space, then the first name. Because concatenation
        /// turns null into empty text, a missing FirstName gives a trailing space, for example "B
        /// ".
        /// </summary>
        public string HL7Name
        {
            get
            {
                return Surname + " " + FirstName;
            }
        }

        /// <summary>
        /// Orders the name as first name, then surname, the reverse of HL7Name. A null part becomes
        /// an empty string with the separating space kept.
        /// </summary>
        public override string ToString()
        {
            return FirstName + " " + Surname;
        }
    }

    [Table("Pregnancies")]
    public class Pregnancy
    {
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int PregnancyID { get; set; }
        public int InternalID { get; set; }
        public DateTime Updated { get; set; }
        public DateTime Created { get; internal set; }
    }

    [Table("ScriptItems")]
    public class Prescription
    {
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int RecordID { get; set; }
        public int InternalID { get; set; }
        public DateTime Updated { get; set; }
        public DateTime Created { get; internal set; }
    }

    [Table("Clinical")]
    public class SmokingAlcoholRecord
    {
        public DateTime Created { get; internal set; }

        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int InternalID { get; set; }
        public DateTime Updated { get; set; }
    }

    [Table("VisitReason")]
    public class VisitReason
    {
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int RecordID { get; set; }

        [Required]
        public int InternalID { get; set; }
        [ForeignKey("InternalID")]
        public virtual Patient Patient { get; set; }

        public DateTime Updated { get; set; }
        public DateTime Created { get; internal set; }
    }

    /// <summary>
    /// Has no Table attribute, and its key is the string SettingValue.
    /// </summary>
    public class BPS_DBVersion
    {
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public string SettingValue { get; set; }
    }

    /// <summary>
    /// One email address per row. InternalID matches the Patient that lists this row in its Emails
    /// collection.
    /// </summary>
    [Table("Email")]
    public class PatientEmail
    {
        [StringLength(250)]
        [Unicode(false)]
        public string Email { get; set; }
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int RecordID { get; set; }
        [Required]
        public int InternalID { get; set; }
        /// <summary>
        /// Required and publicly settable here, unlike the Created fields with internal setters
        /// elsewhere in this file.
        /// </summary>
        [Required]
        public DateTime Created { get; set; }

        /// <summary>
        /// Returns the stored address unchanged, or null if none is set.
        /// </summary>
        public override string ToString()
        {
            return Email;
        }
    }
}
