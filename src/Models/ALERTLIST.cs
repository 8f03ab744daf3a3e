/*
 * Entity Framework maps each property to the alertlist column of the same name, with alert_id as
 * the key. Every other column may be empty: the strings can be null and the rest are Nullable, so
 * a row can leave any of them unset.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DALBERA.Models
{
    /// <summary>
    /// An active alert mapped to public.alertlist; alert_status false means unlocked.
    /// </summary>
    [Table("alertlist", Schema = "public")]
    public class ALERTLIST
    {
        [Key]
        public int alert_id { get; set; }
        public Nullable<System.DateTime> alert_time { get; set; }
        public Nullable<int> alert_key { get; set; }
        public string alert_sname { get; set; }
        public string alert_ename { get; set; }
        public string alert_pname { get; set; }
        public string alert_remark { get; set; }
        public string alert_level { get; set; }
        public Nullable<int> alert_res { get; set; }
        public Nullable<bool> alert_status { get; set; }
        public string alert_coor { get; set; }
    }
}
