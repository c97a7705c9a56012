/*
 * Entity for one classification row, keyed by GCPHNID, with a required classification text marked
 * Unicode(false) and a nullable deleted flag.
 */
using LanraTec.Data.Attributes;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace LanraTec.Data.Api.Entities
{
    public class ACGEDCClassification
    {
        [DisplayName("ACG EDC Classification Id")]
        [Key]
        [Required]
        public Int32 GCPHNID { get; set; }

        [DisplayName("Classification")]
        [Required]
        [Unicode(false)]
        public String Classification { get; set; }

        public Boolean? IsDeleted { get; set; }
    }
}
