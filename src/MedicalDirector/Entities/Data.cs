/*
 * Entity Framework 6 Code First entity classes mapped onto existing database tables. Each class
 * names its table with [Table], marks an identity integer primary key with [Key], and caps string
 * columns with [StringLength]. Some classes link to others through integer key properties paired
 * with virtual navigation properties tagged [ForeignKey], so related rows such as Patient, Staff,
 * Azdex or PatientVisit can be loaded from the key value. Several classes override ToString to
 * return a display value, and many keep a created timestamp whose setter is internal to this
 * assembly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Linq;
using LanraTec.Data;
using LanraTec.Data.Attributes;
using AutoMapper;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Common;

namespace LanraTec.Data.MedicalDirector.Entities
{
    /// <summary>
    /// One email address row for a patient; Patient.Emails gathers these rows by PATIENT_ID.
    /// </summary>
    [Table("CM_PATIENT_EMAIL")]
    public class PatientEmail 
    {
        [StringLength(125)]
        [Unicode(false)]
        public string EMAIL_ADDRESS { get; set; }

        /// <summary>
        /// The database assigns this key on insert, so a value set before saving a new row is not
        /// the one stored.
        /// </summary>
        [DatabaseGeneratedAttribute(DatabaseGeneratedOption.Identity)]
        [Key]
        [Required]
        public int PATIENT_EMAIL_ID { get; set; }

        [Required]
        public int PATIENT_ID { get; set; }

        [Required]
        public DateTime STAMP_CREATED_DATETIME { get; set; }
        
        /// <summary>
        /// Returns the raw address, which may be null because the column is not [Required].
        /// </summary>
        public override string ToString()
        {
            return EMAIL_ADDRESS;
        }
    }

    /// <summary>
    /// Holds only the key, the patient number and the time, with no navigation to Patient.
    /// </summary>
    [Table("APPT")]
    public class AppointmentDate 
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        [Required]
        public int APPTID { get; set; }

        public int PatientID { get; set; }

        public DateTime When { get; set; }
    }

    [Table("MD_Reaction")]
    public class AllergicReactionRecord 
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        [Required]
        public int Reaction_ID { get; set; }

        public int Patient_ID { get; set; }

        public DateTime Stamp_DateTime { get; set; }

        public DateTime Stamp_Created_DateTime { get; set; }
    }

    /// <summary>
    /// Progress record that can load both its patient and the staff member linked to it.
    /// </summary>
    [Table("MD_Progress")]
    public class Consultation 
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        [Required]
        public int PROGRESS_ID { get; set; }

        public int PATIENT_ID { get; set; }

        /// <summary>
        /// PATIENT_ID is a non-nullable int, so EF treats this patient link as required.
        /// </summary>
        [ForeignKey("PATIENT_ID")]
        public virtual Patient Patient { get; set; }

        /// <summary>
        /// Nullable, so a progress row may have no staff member; Staff is then null.
        /// </summary>
        public int? RESOURCE_ID { get; set; }

        [ForeignKey("RESOURCE_ID")]
        public virtual Staff Staff { get; set; }
        
        public DateTime STAMP_DATETIME { get; set; }

        /// <summary>
        /// Code outside this assembly can read the created time but cannot assign it.
        /// </summary>
        public DateTime STAMP_CREATED_DATETIME { get; internal set; }
    }

    [Table("MD_Pregnancy_Outcome")]
    public class Birth 
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        [Required]
        public int Pregnancy_Outcome_ID { get; set; }

        public int Child_ID { get; set; }

        public DateTime Stamp_Created_DateTime { get; internal set; }

        public DateTime Stamp_DateTime { get; set; }   
    }

    /// <summary>
    /// Name and value option rows, optionally tied to a resource and grouped by section.
    /// </summary>
    [Table("CM_OPTION")]
    public class CM_OPTION 
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        [Required]
        public int OPTION_ID { get; set; }

        [StringLength(250)]
        [Unicode(false)]
        public string OPTION_NAME { get; set; }

        [StringLength(4096)]
        [Unicode(false)]
        public string OPTION_VALUE { get; set; }

        /// <summary>
        /// Nullable, and declared without a navigation property, so any resource match is made by
        /// the caller.
        /// </summary>
        public int? RESOURCE_ID { get; set; }

        [StringLength(15)]
        [Unicode(false)]
        public string SECTION_NAME { get; set; }

        public DateTime STAMP_CREATED_DATETIME { get; set; }

        public DateTime STAMP_DATETIME { get; set; }
    }

    [Table("MD_Pap_Smear")]
    public class PapSmear 
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        [Required]
        public int Pap_Smear_ID { get; set; }

        public int Patient_ID { get; set; }

        public DateTime Stamp_Created_DateTime { get; internal set; }

        public DateTime Stamp_DateTime { get; set; }

    }

    [Table("MD_Prescription")]
    public class Prescription 
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        [Required]
        public int Prescription_ID { get; set; }

        public int Patient_ID { get; set; }

        public DateTime Stamp_DateTime { get; set; }

        public DateTime Stamp_Created_DateTime { get; internal set; }
    }

    /// <summary>
    /// Service row tied to one visit through VisitRecordID.
    /// </summary>
    [Table("Service")]
    public class MBSBilled 
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        [Required]
        public int ServRecID { get; set; }

        public int VisitRecordID { get; set; }
        /// <summary>
        /// Loads the Visit row whose key equals this VisitRecordID.
        /// </summary>
        [ForeignKey("VisitRecordID")]
        public virtual PatientVisit PatientVisit { get; set; }

        public DateTime DTS { get; set; }
    }


    /// <summary>
    /// Visit row keyed by VisitRecordID; MBSBilled rows point at it.
    /// </summary>
    [Table("Visit")]
    public class PatientVisit 
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        [Required]
        public int VisitRecordID { get; set; }

        public int PatientNo { get; set; }

        public DateTime VisitDate { get; set; }
    }

    [Table("MD_Document")]
    public class Document 
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        [Required]
        public int Document_ID { get; set; }

        public int Patient_ID { get; set; }

        public DateTime Stamp_DateTime { get; set; }

        public DateTime Stamp_Created_Date { get; internal set; }
    }

    [Table("MD_MEASURE")]
    public class Observation 
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        [Required]
        public int Measure_ID { get; set; }

        public int Patient_ID { get; set; }

        public DateTime Stamp_Created_DateTime { get; internal set; }

        public DateTime Stamp_DateTime { get; set; }

    }

    [Table("MD_Immunisation")]
    public class Immunisation 
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        [Required]
        public int Immunisation_ID { get; set; }

        public int Patient_ID { get; set; }

        public DateTime Stamp_Created_DateTime { get; internal set; }

        public DateTime Stamp_DateTime { get; set; }

    }

    [Table("MD_History")]
    public class ClinicalHistory 
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        [Required]
        public int History_ID { get; set; }

        public int Patient_ID { get; set; }

        public DateTime Stamp_Created_DateTime { get; internal set; }

        public DateTime Stamp_DateTime { get; set; }
    }

    [Table("MD_Pregnancy")]
    public class Pregnancy 
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        [Required]
        public int Pregnancy_ID { get; set; }

        public int Patient_ID { get; set; }

        public DateTime Stamp_DateTime { get; set; }

        public DateTime Stamp_Created_DateTime { get; internal set; }

    }

    [Table("MD_Patient_Clinical")]
    public class SmokingAlcoholRecord 
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        [Required]
        public int Patient_Clinical_ID { get; set; }

        public int Patient_ID { get; set; }

        public DateTime Stamp_Created_DateTime { get; internal set; }

        public DateTime Stamp_DateTime { get; set; }
    }
    
    /// <summary>
    /// Result row belonging to one pathology request through Pathology_ID.
    /// </summary>
    [Table("MD_Pathology_Atom")]
    public class PathologyResult 
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        [Required]
        public int Pathology_Atom_ID { get; set; }

        public int Pathology_ID { get; set; }

        /// <summary>
        /// Because Pathology_ID is a non-nullable int, every result must refer to a request.
        /// </summary>
        [ForeignKey("Pathology_ID")]
        public virtual PathologyRequest PathologyRequest { get; set; }

        public DateTime Stamp_DateTime { get; set; }

        public DateTime Stamp_Created_DateTime { get; internal set; }
    }

    [Table("MD_Pathology")]
    public class PathologyRequest 
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        [Required]
        public int Pathology_ID { get; set; }

        /// <summary>
        /// Nullable, so a request may exist without a patient number.
        /// </summary>
        public int? Patient_ID { get; set; }

        public DateTime Stamp_Created_DateTime { get; internal set; }

        public DateTime Stamp_DateTime { get; set; }
    }

    /// <summary>
    /// Resource row, referenced by Consultation.Staff and UpdownConfig.Resource through
    /// RESOURCE_ID.
    /// </summary>
    [Table("CM_RESOURCE")]
    public class Staff 
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        [Required]
        public int RESOURCE_ID { get; set; }

        /// <summary>
        /// Length is fixed at exactly one character: the minimum and maximum are both 1.
        /// </summary>
        [Required]
        [StringLength(1, MinimumLength = 1)]
        [Unicode(false)]
        public string MD_STATUS { get; set; }

        [Required]
        [StringLength(50)]
        [Unicode(false)]
        public string NAME { get; set; }

        [Required]
        [StringLength(1, MinimumLength = 1)]
        [Unicode(false)]
        public string RESOURCE_CODE { get; set; }

        [StringLength(40)]
        [Unicode(false)]
        public string RESOURCE_TYPE { get; set; }

        public DateTime Stamp_DateTime { get; set; }

        public override string ToString()
        {
            return NAME;
        }
    }

    [Table("MD_Diagnosis")]
    public class VisitReason 
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        [Required]
        public int Diagnosis_ID { get; set; }

        public int Patient_ID { get; set; }

        public DateTime Stamp_Created_DateTime { get; internal set; }

        public DateTime Stamp_DateTime { get; set; }

    }

    /// <summary>
    /// Configuration row naming an import and an upload directory for one machine resource.
    /// </summary>
    [Table("MD_UPDOWN_CONFIG")]
    public class UpdownConfig 
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        [Required]
        public int CONFIG_ID { get; set; }

        [StringLength(50)]
        [Unicode(false)]
        public string DESCRIPTION { get; set; }

        /// <summary>
        /// At most one character; unlike the single-character fields on Staff, it has no minimum
        /// and no [Required], so it may be empty or null.
        /// </summary>
        [StringLength(1)]
        [Unicode(false)]
        public string ENABLED { get; set; }

        [StringLength(100)]
        [Unicode(false)]
        public string IMPORT_DIRECTORY { get; set; }

        [Required]
        public int MACHINE_RESOURCE_ID { get; set; }
        /// <summary>
        /// MACHINE_RESOURCE_ID is required, so this always refers to a Staff row.
        /// </summary>
        [ForeignKey("MACHINE_RESOURCE_ID")]
        public virtual Staff Resource { get; set; }

        [StringLength(100)]
        [Unicode(false)]
        public string UPLOAD_DIRECTORY { get; set; }

        public override string ToString()
        {
            return DESCRIPTION;
        }

    }

    /// <summary>
    /// Drug entry referenced by Medication.Drug through DRUG_NO.
    /// </summary>
    [Table("uvw_SA_Azdex")]
    public class Azdex 
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        [Required]
        public int DRUG_NO { get; set; }

        [StringLength(250)]
        [Unicode(false)]
        public string GENINT { get; set; }
        
        [StringLength(69)]
        [Unicode(false)]
        public string TRADE_NAME { get; set; }
        /// <summary>
        /// Prefers GENINT and falls back to TRADE_NAME only when GENINT is null or empty; a GENINT
        /// of only spaces is still returned.
        /// </summary>
        public override string ToString()
        {
            if(String.IsNullOrEmpty(GENINT))
                return TRADE_NAME;
            else 
                return GENINT;
        }
    }

    /// <summary>
    /// Practitioner rows read by RESOURCE_ID with a name and a status.
    /// </summary>
    [Table("uvw_AR_PractitionerDetails")]
    public class PractitionerDetails 
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        [Required]
        public int RESOURCE_ID { get; set; }

        [StringLength(50)]
        [Unicode(false)]
        public string NAME { get; set; }

        [Unicode(false)]
        public string status { get; set; }

        /// <summary>
        /// Has only a getter, so EF conventions do not map it to a column; it returns NAME
        /// unchanged.
        /// </summary>
        public string HL7Name
        {
            get { return NAME; }
        }

        public override string ToString()
        {
            return NAME;
        }

    }

    /// <summary>
    /// Patient row; Consultation and Medication link to it by PATIENT_ID, and its emails load by
    /// the same key.
    /// </summary>
    [Table("CM_PATIENT")]
    public class Patient
    {
        [StringLength(60)]
        [Unicode(false)]
        public string CITY { get; set; }

        public DateTime? DOB { get; set; }

        /// <summary>
        /// On a collection, [ForeignKey] names the key on the dependent side, so this loads every
        /// PatientEmail whose PATIENT_ID matches this patient.
        /// </summary>
        [ForeignKey("PATIENT_ID")]
        public virtual ICollection<PatientEmail> Emails { get; set; }

        [StringLength(40)]
        [Unicode(false)]
        public string FIRST_NAME { get; set; }

        /// <summary>
        /// Must be exactly one character, as must STATUS_CODE below.
        /// </summary>
        [Required]
        [StringLength(1, MinimumLength=1)]
        [Unicode(false)]
        public string GENDER_CODE { get; set; }

        public short ATSI { get; set; }

        [StringLength(40)]
        [Unicode(false)]
        public string KNOWN_AS { get; set; }

        [StringLength(40)]
        [Unicode(false)]
        public string MIDDLE_NAME { get; set; }

        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        [Required]
        public int PATIENT_ID { get; set; }

        [StringLength(17)]
        [Unicode(false)]
        public string PHONE_HOME { get; set; }

        [StringLength(17)]
        [Unicode(false)]
        public string PHONE_MOBILE { get; set; }

        [StringLength(17)]
        [Unicode(false)]
        public string PHONE_WORK { get; set; }

        [StringLength(20)]
        [Unicode(false)]
        public string POSTCODE { get; set; }

        [Required]
        [StringLength(1, MinimumLength=1)]
        [Unicode(false)]
        public string STATUS_CODE { get; set; }

        [StringLength(50)]
        [Unicode(false)]
        public string STREET_LINE_1 { get; set; }

        [StringLength(50)]
        [Unicode(false)]
        public string STREET_LINE_2 { get; set; }

        [StringLength(50)]
        [Unicode(false)]
        public string STREET_LINE_3 { get; set; }

        [StringLength(40)]
        [Unicode(false)]
        public string SURNAME { get; set; }

        [StringLength(10)]
        [Unicode(false)]
        public string TITLE { get; set; }

        public DateTime Stamp_DateTime { get; set; }

        /// <summary>
        /// Trims each name part, drops null or empty parts and joins the rest with single spaces;
        /// for example a first name of "X ", a null middle name and a surname of "Y" give "X Y",
        /// and all parts missing give "".
        /// </summary>
        public override string ToString()
        {
            return String.Join(" ", new []{FIRST_NAME?.Trim(), MIDDLE_NAME?.Trim(), SURNAME?.Trim()}.Where(value => !String.IsNullOrEmpty(value)));
        }
    }

    /// <summary>
    /// Medication row linking a patient to a drug by DRUG_NO, with dose, frequency and quantity
    /// text.
    /// </summary>
    [Table("MD_RX")]
    public class Medication 
    {
        [Required]
        public int DRUG_NO { get; set; }
        /// <summary>
        /// DRUG_NO is required, so every medication row refers to one Azdex entry.
        /// </summary>
        [ForeignKey("DRUG_NO")]
        public virtual Azdex Drug { get; set; }

        [StringLength(10)]
        [Unicode(false)]
        public string DOSE { get; set; }

        [StringLength(10)]
        [Unicode(false)]
        public string FREQUENCY { get; set; }

        [Required]
        public int PATIENT_ID { get; set; }
        [ForeignKey("PATIENT_ID")]
        public virtual Patient Patient { get; set; }

        [StringLength(15)]
        [Unicode(false)]
        public string QUANTITY { get; set; }

        /// <summary>
        /// Although this key is declared after the foreign keys, it is the row's primary key,
        /// assigned by the database.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        [Required]
        public int RX_ID { get; set; }
        
        [Required]
        public int STAMP_USER_ID { get; set; }

        [Required]
        public DateTime Stamp_Created_DateTime { get; set; }

        public DateTime Stamp_DateTime { get; set; }

        /// <summary>
        /// Nullable, so a row with no ceased date holds null; it can be set only from inside this
        /// assembly.
        /// </summary>
        public DateTime? Ceased_Date { get; internal set; }

        /// <summary>
        /// Shows the key as digits, e.g. RX_ID 42 gives "42"; before insert it is 0, so it gives
        /// "0".
        /// </summary>
        public override string ToString()
        {
            return RX_ID.ToString();
        }
    }
}
