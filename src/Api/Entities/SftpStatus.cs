/*
 * Holds one password status number as the key, generated by the database, and shows that number
 * from ToString.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities
{
    public class SftpStatus
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Required]

        [DisplayName("Password Status")]
        public int PasswordStatus { get; set; }
        /// <summary>
        /// Returns the number as text; an unsaved object shows "0".
        /// </summary>
        public override string ToString()
        {
            return PasswordStatus.ToString();
        }
    }
}
