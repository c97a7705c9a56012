/*
 * Entity for an alert, keyed by AlertID, with a required status flag and rule name, and the rule
 * name serves as its string form.
 */
using LanraTec.Data.Attributes;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace LanraTec.Data.Api.Entities
{
    public class AlertExclusion
    {

        [DisplayName("Alert Id")]
        [Key]
        [Required]
        public Int32 AlertID { get; set; }

        [DisplayName("Alert Status")]
        [Required]
        public Boolean AlertStatus { get; set; }

        [DisplayName("Rule Name")]
        [Required]
        [Unicode(false)]
        public String RuleName { get; set; }


        public override string ToString()
        {
            return RuleName;
        }
    }
}
