/*
 * Maps public.userlist for Entity Framework. It is keyed by the integer sno rather than user_id,
 * so nothing here forces user_id to be unique.
 */
using Npgsql;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Web;

namespace DALBERA.Models
{
    [Table("userlist", Schema = "public")]//指定資料表 名稱，並指定 資料表位於 public 類型資料庫中，這樣搜尋時才能找得到該資料表 
    public class Userlist
    {
        [Key]//指定欄位 為該 實體(Entity) 的主鍵(Primary Key) 
        public int sno { get; set; }
        public string user_id { get; set; }
        public string user_pwd { get; set; }
        public string user_name { get; set; }
        /// <summary>
        /// group_id, user_status and both timestamps are non-nullable, so rows with NULL in them
        /// fail to load.
        /// </summary>
        public int group_id { get; set; }
        public string user_mail { get; set; }
        public string user_tel { get; set; }
        public int user_status { get; set; }
        public System.DateTime create_time { get; set; }
        public System.DateTime update_time { get; set; }


    }


}
