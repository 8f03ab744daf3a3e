/*
 * Maps public.realdi with the same shape as Realai: one row per unikey, a double datavalue and
 * integer state columns, none of them nullable.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web;

namespace DALBERA.Models
{
    [Table("realdi", Schema = "public")]
    public class Realdi
    {
        [Key]
        public int unikey { get; set; }
        public double datavalue { get; set; }
        public int almlevel { get; set; }
        public int alert { get; set; }
        public int bypass { get; set; }
        public int Inhibit { get; set; }
        public int nonejudge { get; set; }
        public int simulate { get; set; }
    }
}
