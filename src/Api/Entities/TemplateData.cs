/*
 * Holds one required BlobURL string and returns it from ToString, so the object displays as its
 * URL.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
 

namespace LanraTec.Data.Api.Entities
{
    public class TemplateData
    {
        [Required]
        [DisplayName("BlobURL")]
        public string BlobURL { get; set; }

        public override string ToString()
        {
            return BlobURL;
        }

        
    }
}
