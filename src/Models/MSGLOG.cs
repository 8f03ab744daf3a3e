/*
 * Maps public.msglog for Entity Framework. The key idx is declared Nullable<int>, rectime is the
 * only required non-string value, and unikey accepts NULL.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web;

namespace DALBERA.Models
{
    [Table("msglog", Schema = "public")]
    public class MSGLOG
    {
        [Key]
        public Nullable<int> idx { get; set; }
        public System.DateTime rectime { get; set; }
        public Nullable<int> unikey { get; set; }
        public string sitename { get; set; }
        public string equipname { get; set; }
        public string pointname { get; set; }
        public string remark { get; set; }
        public string ackopr { get; set; }
        public string almlevel { get; set; }
        public string mfc { get; set; }
        public string sqn { get; set; }

    }
}
