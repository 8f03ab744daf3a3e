/*
 * Maps each property to the alertset column of the same name, with aset_id as the key. Every
 * column may be empty except aset_date.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DALBERA.Models
{
    /// <summary>
    /// An alert setting on one device point, mapped to public.alertset.
    /// </summary>
    [Table("alertset", Schema = "public")]
    public class ALERTSET
    {
        [Key]
        public int aset_id { get; set; }
        public string feedname { get; set; }
        public string device_coor { get; set; }
        public string device_type { get; set; }
        public Nullable<int> device_key { get; set; }
        public string device_pname { get; set; }
        public string aset_con { get; set; }
        public string aset_para { get; set; }
        public string aset_level { get; set; }
        public string aset_obj { get; set; }
        public string aset_estab { get; set; }
        /// <summary>
        /// A plain DateTime, so a new object holds DateTime.MinValue until this is set, and loading
        /// a row where this column is null fails.
        /// </summary>
        public System.DateTime aset_date { get; set; }
        public Nullable<bool> aset_status { get; set; }
    }
}
