/*
 * Maps public.msgfilter, keyed by logic. The flags triggeralarm, status and logicdelete are
 * nullable booleans, so a NULL column reads as null rather than false.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web;

namespace DALBERA.Models
{
    [Table("msgfilter", Schema = "public")]
    public class Msgfilter
    {
        [Key]
        public int logic { get; set; }
        public string t { get; set; }
        public string x { get; set; }
        public string y { get; set; }
        public string z { get; set; }
        public string scenario { get; set; }
        public string description { get; set; }
        public string estab { get; set; }
        public Nullable<bool> triggeralarm { get; set; }
        public Nullable<bool> status { get; set; }
        public Nullable<bool> logicdelete { get; set; }
    }
}
