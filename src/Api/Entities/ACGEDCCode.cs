/*
 * Entity for a code row keyed by GCPHNID. It points to its classification by the numeric
 * EDCClassificationID and also holds that classification's text, along with a nullable deleted
 * flag and created and updated audit fields.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using LanraTec.Data.Attributes;

namespace LanraTec.Data.Api.Entities
{
    public class ACGEDCCode
    {
        [DisplayName("Id")]
        [Key]
        [Required]
        public Int32  GCPHNID { get; set; }

        [DisplayName("Code")]
        [Unicode(false)]
        public String Code { get; set; }

        [DisplayName("Classification")]
        public Int32  EDCClassificationID { get; set; }

        /// <summary>
        /// This property has the same display label as EDCClassificationID, so both show as
        /// Classification even though one is text and the other the numeric key.
        /// </summary>
        [DisplayName("Classification")]
        public String  Classification { get; set; }


        [DisplayName("Deleted")]
        public Boolean? IsDeleted { get; set; }

        [DisplayName("Created By")]
        public String CreatedBy { get; set; }

        [DisplayName("Created")]
        public DateTime CreatedDate { get; set; }

        [DisplayName("Updated By")]
        public String UpdatedBy { get; set; }

        [DisplayName("Updated")]
        public DateTime? UpdatedDate { get; set; }

        /// <summary>
        /// Gives the code as the object's string form, so the result is null while Code is unset.
        /// </summary>
        public override string ToString()
        {
            return Code;
        }

        public ACGEDCCode()
        {
        }
    }

}
