/*
 * Maps public.userlog, keyed by recordsno; each row pairs a user_id with a record_id and an
 * optional update_time.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web;

namespace DALBERA.Models
{
    [Table("userlog", Schema = "public")]
    public class Userlog
    {
        [Key]
        public int recordsno { get; set; }
        public string user_id { get; set; }
        public int record_id { get; set; }
        public Nullable<System.DateTime> update_time { get; set; }
    }
}
