/*
 * Maps public.groupright, where each row, keyed by permitsno, links one group_id to one permit_id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web;

namespace DALBERA.Models
{
    [Table("groupright", Schema = "public")]
    public class Groupright
    {
        [Key]
        public int permitsno { get; set; }
        public int group_id { get; set; }
        public int permit_id { get; set; }
    }
}
