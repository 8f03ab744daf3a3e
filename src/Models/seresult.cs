/*
 * Maps public.seresult for Entity Framework, one row per result keyed by SEid, tagged with
 * feederid, coordinate and loopid and stamped with result_time.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web;

namespace DALBERA.Models
{
    [Table("seresult", Schema = "public")]
    public class seresult
    {
        [Key]
        public int SEid { get; set; }
        public string feederid { get; set; }
        public string coordinate { get; set; }
        public string loopid { get; set; }
        /// <summary>
        /// The six se_ values are required doubles, so a NULL in any of them makes loading the row
        /// fail.
        /// </summary>
        public double se_va { get; set; }
        public double se_vb { get; set; }
        public double se_vc { get; set; }
        public double se_ia { get; set; }
        public double se_ib { get; set; }
        public double se_ic { get; set; }
        /// <summary>
        /// The error_ and errorp_ columns are nullable, so a result row can be stored and read
        /// without them.
        /// </summary>
        public Nullable<double> error_va { get; set; }
        public Nullable<double> error_vb { get; set; }
        public Nullable<double> error_vc { get; set; }
        public Nullable<double> errorp_va { get; set; }
        public Nullable<double> errorp_vb { get; set; }
        public Nullable<double> errorp_vc { get; set; }
        public Nullable<double> error_ia { get; set; }
        public Nullable<double> error_ib { get; set; }
        public Nullable<double> error_ic { get; set; }
        public Nullable<double> errorp_ia { get; set; }
        public Nullable<double> errorp_ib { get; set; }
        public Nullable<double> errorp_ic { get; set; }
        /// <summary>
        /// status is a required boolean, unlike the optional error columns above.
        /// </summary>
        public bool status { get; set; }
        public System.DateTime result_time { get; set; }
    }
}
