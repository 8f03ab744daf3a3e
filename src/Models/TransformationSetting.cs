/*
 * Maps public.transformationsetting, keyed by the string pclass, so each pclass value holds one
 * row; pdefault is a required boolean.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web;

namespace DALBERA.Models
{
    [Table("transformationsetting", Schema = "public")]
    public class TransformationSetting
    {
        [Key]
        public string pclass { get; set; }
        public string parenttext { get; set; }
        public string pvariable { get; set; }
        public string ptext { get; set; }
        public bool pdefault { get; set; }
    }
}
