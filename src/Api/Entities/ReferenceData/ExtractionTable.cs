/*
 * Entity for the Ref.ExtractionTable table, with one row per extracted table. Each of its five
 * child entity types carries an ExtractionTableID foreign key back to this row. Entity Framework
 * pairs those keys with the collections declared here.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Extracted table; parent of the practice table names, columns, joins and clauses that build
    /// its query.
    /// </summary>
    [Table("Ref.ExtractionTable")]
    public class ExtractionTable
    {
        /// <summary>
        /// Collections start empty so children can be added without a null check.
        /// </summary>
        public ExtractionTable()
        {
            // None of these child types override Equals, so each HashSet compares by reference:
            // adding the same instance twice keeps one entry, while two loaded copies of one row
            // count as two.
            PracticeTableColumnDetails = new HashSet<PracticeTableColumnDetail>();
            PracticeTableDateFilterClauses = new HashSet<PracticeTableDateFilterClause>();
            PracticeTableJoinStatements = new HashSet<PracticeTableJoinStatement>();
            PracticeTableNames = new HashSet<PracticeTableName>();
            PracticeTableWhereClauses = new HashSet<PracticeTableWhereClause>();
        }

        public int ID { get; set; }

        public string Description { get; set; }

        public string TableName { get; set; }

        public string Abbreviation { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }

        /// <summary>
        /// The navigation collections are virtual so that Entity Framework can load them lazily
        /// through proxies; they are not filled until first read.
        /// </summary>
        public virtual ICollection<PracticeTableColumnDetail> PracticeTableColumnDetails { get; set; }

        public virtual ICollection<PracticeTableDateFilterClause> PracticeTableDateFilterClauses { get; set; }

        public virtual ICollection<PracticeTableJoinStatement> PracticeTableJoinStatements { get; set; }

        public virtual ICollection<PracticeTableName> PracticeTableNames { get; set; }

        public virtual ICollection<PracticeTableWhereClause> PracticeTableWhereClauses { get; set; }
    }
}
