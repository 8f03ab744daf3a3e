/*
 * Maps public.ftulist for Entity Framework, with the string tpclid as primary key, so each tpclid
 * value appears once.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web;

namespace DALBERA.Models
{
    [Table("ftulist", Schema = "public")]
    public class Ftulist
    {
        [Key]
        public string tpclid { get; set; }
        public string loopid { get; set; }
        public string codetxt1 { get; set; }
        public string codetxt2 { get; set; }
    }
}
