using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web;

namespace DALBERA.Models.Table
{
    /// <summary>
    /// Maps to public.configdi, one digital measuring point per row; statuson and statusoff hold
    /// the text shown for values 1 and 0.
    /// </summary>
    [Table("configdi", Schema = "public")]
    public class Configdi
    {
        /// <summary>  
        /// 序 
        ///</summary>  
        [Key]
        public int? unikey { get; set; }
        /// <summary>  
        /// 站點 
        ///</summary>  
        public string sitename { get; set; }
        /// <summary>  
        /// 設備 
        ///</summary>  
        public string equipname { get; set; }
        /// <summary>  
        /// 信號 
        ///</summary>  
        public string pointname { get; set; }
        /// <summary>  
        /// 狀態1 
        ///</summary>  
        public string statuson { get; set; }
        /// <summary>  
        /// 狀態0 
        ///</summary>  
        public string statusoff { get; set; }
        /// <summary>  
        /// 報警級別 
        ///</summary>  
        public int? almlevel { get; set; }
        /// <summary>  
        /// 報警方式 
        ///</summary>  
        public int? almmode { get; set; }
        /// <summary>  
        /// 設備分類 
        ///</summary>  
        public int? equiptype { get; set; }
        /// <summary>  
        /// 組號 
        ///</summary>  
        public string grpctrl { get; set; }
        /// <summary>  
        /// 備用 
        ///</summary>  
        public string Option { get; set; }
        /// <summary>  
        /// 附屬條件 
        ///</summary>  
        public string memo { get; set; }
    }
}
