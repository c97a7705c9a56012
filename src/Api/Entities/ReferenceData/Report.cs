/*
 * Describes one report for Entity Framework: three int keys tie it to a type, a priority and a
 * group, and eight child collections hold its data rows and its diagnosis, keyword, MBS item,
 * medication, pathology, table description and table name links, each child pointing back through
 * its ReportID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Report definition with its type, priority, group and criteria.
    /// </summary>
    [Table("Ref.Report")]
    public class Report
    {
        /// <summary>
        /// Collections start empty so children can be added without a null check.
        /// </summary>
        public Report()
        {
            // HashSet compares these entities by reference, since none of the eight child classes
            // overrides Equals, so adding the same instance twice keeps one entry while two
            // separate instances with equal IDs are both kept.
            ReportDatas = new HashSet<ReportData>();
            ReportDiagnosis = new HashSet<ReportDiagnosi>();
            ReportKeywords = new HashSet<ReportKeyword>();
            ReportMBSItems = new HashSet<ReportMBSItem>();
            ReportMedications = new HashSet<ReportMedication>();
            ReportPathologies = new HashSet<ReportPathology>();
            ReportTableDescriptions = new HashSet<ReportTableDescription>();
            ReportTableNames = new HashSet<ReportTableName>();
        }

        public int ID { get; set; }

        public string ReportTitle { get; set; }

        public string ReportDescription { get; set; }

        public string ReportText { get; set; }

        public string Colour { get; set; }

        public string StoredProcedureName { get; set; }

        /// <summary>
        /// Foreign keys for the ReportType, ReportPriority and ReportGroup navigations below.
        /// </summary>
        public int ReportTypeID { get; set; }

        public int ReportPriorityID { get; set; }

        /// <summary>
        /// Because these keys are non-nullable ints, Entity Framework treats all three
        /// relationships as required, and an unset key stays 0.
        /// </summary>
        public int ReportGroupID { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        /// <summary>
        /// When unset, CreatedDate holds DateTime.MinValue, whereas UpdatedDate stays null until it
        /// is given a value.
        /// </summary>
        public DateTime CreatedDate { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }

        public DateTime? UpdatedDate { get; set; }

        /// <summary>
        /// Nullable, so there are three states, and a query testing IsDeleted == false skips rows
        /// where it is null.
        /// </summary>
        public bool? IsDeleted { get; set; }

        public virtual ReportType ReportType { get; set; }

        public virtual ReportPriority ReportPriority { get; set; }

        public virtual ReportGroup ReportGroup { get; set; }

        public virtual ICollection<ReportData> ReportDatas { get; set; }

        public virtual ICollection<ReportDiagnosi> ReportDiagnosis { get; set; }

        public virtual ICollection<ReportKeyword> ReportKeywords { get; set; }

        public virtual ICollection<ReportMBSItem> ReportMBSItems { get; set; }

        public virtual ICollection<ReportMedication> ReportMedications { get; set; }

        public virtual ICollection<ReportPathology> ReportPathologies { get; set; }

        public virtual ICollection<ReportTableDescription> ReportTableDescriptions { get; set; }

        public virtual ICollection<ReportTableName> ReportTableNames { get; set; }
    }
}
