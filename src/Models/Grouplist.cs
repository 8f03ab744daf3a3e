/*
 * Maps public.grouplist, keyed by group_id; both timestamps are non-nullable, so rows with NULL
 * times fail to load.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web;

namespace DALBERA.Models
{
    [Table("grouplist", Schema = "public")]
    public class Grouplist
    {
        [Key]
        public int group_id { get; set; }
        public string group_name { get; set; }
        public System.DateTime create_time { get; set; }
        public System.DateTime update_time { get; set; }
    }
}
