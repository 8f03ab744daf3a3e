using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web;

namespace DALBERA.Models.Table
{
    /// <summary>
    /// Maps to public.configai, one analog measuring point per row; ratio, Offset and the four
    /// alarm limits are nullable doubles, so an unset limit reads as null rather than zero.
    /// </summary>
    [Table("configai", Schema = "public")]
    public class Configai
    {
        /// <summary>  
        /// 地址 
        ///</summary>  
        [Key]
        public int? unikey { get; set; }
        /// <summary>  
        /// 站點 
        ///</summary>  
        public string sitename { get; set; }
        /// <summary>  
        /// 設備名稱 
        ///</summary>  
        public string equipname { get; set; }
        /// <summary>  
        /// 點號名稱 
        ///</summary>  
        public string pointname { get; set; }
        /// <summary>  
        /// 單位 
        ///</summary>  
        public string pointunit { get; set; }
        /// <summary>  
        /// 係數 
        ///</summary>  
        public double? ratio { get; set; }
        /// <summary>  
        /// 偏置 
        ///</summary>  
        public double? Offset { get; set; }
        /// <summary>  
        /// 低限報警 
        ///</summary>  
        public double? loalm { get; set; }
        /// <summary>  
        /// 低限恢復 
        ///</summary>  
        public double? loprealm { get; set; }
        /// <summary>  
        /// 高限恢復 
        ///</summary>  
        public double? hiprealm { get; set; }
        /// <summary>  
        /// 高限報警 
        ///</summary>  
        public double? hialm { get; set; }
        /// <summary>  
        /// 通道排序組 
        ///</summary>  
        public string grpctrl { get; set; }
        /// <summary>  
        /// 通道選項 
        ///</summary>  
        public string Option { get; set; }
        /// <summary>  
        /// 備註 
        ///</summary>  
        public string memo { get; set; }
    }
}
