using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web;

namespace DALBERA.Models.Table
{
    /// <summary>
    /// Maps to public.castinfo_ftu; each row describes one feeder terminal, keyed by its coordinate
    /// string, and every numeric column is nullable so rows with unset point numbers still load.
    /// </summary>
    [Table("castinfo_ftu", Schema = "public")]
    public class CastInfo_FTU
    {
        /// <summary>
        /// 協定表號
        /// </summary>
        [Key]
        public string coordinate { get; set; }
        /// <summary>
        /// PLC通道號
        /// </summary>
        public int? confchnl { get; set; }
        /// <summary>
        /// 數位輸入開始點號
        /// </summary>
        public int? begindi { get; set; }
        /// <summary>
        /// 數位輸出開始點號
        /// </summary>
        public int? begindo { get; set; }
        /// <summary>
        /// 類比輸入開始點號
        /// </summary>
        public int? beginai { get; set; }
        /// <summary>
        /// 類比輸出開始點號
        /// </summary>
        public int? beginao { get; set; }
        /// <summary>
        /// 模擬數位輸入起始點號
        /// </summary>
        public int? simudi { get; set; }
        /// <summary>
        /// 模擬類比輸入起始點號
        /// </summary>
        public int? simuai { get; set; }
        /// <summary>
        /// 饋線終端類型
        /// </summary>
        public string ftutype { get; set; }
        /// <summary>
        /// 開關編號
        /// </summary>
        public string switchno { get; set; }
        /// <summary>
        /// 安裝位置
        /// </summary>
        public string address { get; set; }
        /// <summary>
        /// 設備廠商
        /// </summary>
        public string provider { get; set; }
        /// <summary>
        /// 終端IP
        /// </summary>
        public string ipaddr { get; set; }
        /// <summary>
        /// 終端DNP地址
        /// </summary>
        public string dnpaddr { get; set; }
        /// <summary>
        /// 端口號
        /// </summary>
        public string netsocket { get; set; }
        /// <summary>
        /// 掃描週期
        /// </summary>
        public string Period { get; set; }
        /// <summary>
        /// 变电站名称
        /// </summary>
        public string sitename { get; set; }
        /// <summary>
        /// 饋線名稱
        /// </summary>
        public string feedname { get; set; }
        /// <summary>
        /// 首末端標志
        /// </summary>
        public int? isfirst { get; set; }
        /// <summary>
        /// 開關狀態
        /// </summary>
        public string opened { get; set; }
        /// <summary>
        /// 開關所在的母線號
        /// </summary>
        public string faultbus { get; set; }
    }
}
