/*
 * Maps public.filterlookup for Entity Framework, pairing each filter_logicid key with its remark
 * text.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web;

namespace DALBERA.Models
{
    [Table("filterlookup", Schema = "public")]
    public class FILTERLOOKUP
    {
        [Key]
        public int filter_logicid { get; set; }
        public string filter_remark { get; set; }
    }
}
