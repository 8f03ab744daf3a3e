/*
 * Maps one row of the PostgreSQL public.filterlist table for Entity Framework, keyed by filter_id;
 * the Nullable properties accept NULL columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web;

namespace DALBERA.Models
{
    [Table("filterlist", Schema = "public")]
    public class FILTERLIST
    {
        [Key]
        public int filter_id { get; set; }
        public Nullable<System.DateTime> filter_time { get; set; }
        public Nullable<int> filter_key { get; set; }
        public string filter_sname { get; set; }
        public string filter_ename { get; set; }
        public string filter_pname { get; set; }
        public string filter_remark { get; set; }
        public string filter_level { get; set; }
        /// <summary>
        /// filter_logic is a plain int, so a NULL in that column makes loading the row fail.
        /// </summary>
        public int filter_logic { get; set; }
        public Nullable<bool> filter_status { get; set; }
        public string filter_coor { get; set; }
    }
}
