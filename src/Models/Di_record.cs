using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DALBERA.Models
{
    /// <summary>
    /// A recorded digital value of one point at one time.
    /// </summary>
    [Table("di_record", Schema = "public")]
    public class Di_record
    {
        [Key, Column(Order = 0)]
        public int? unikey { get; set; }
        [Key, Column(Order = 1)]
        public DateTime time { get; set; }
        public double datavalue { get; set; }
    }
}
