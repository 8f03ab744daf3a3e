using System;
using System.Collections.Generic;

namespace DALBERA.ViewModels
{
    /// <summary>
    /// One row of the account list.
    /// </summary>
    public class Account
    {
        public string user_id { get; set; }
        public string user_name { get; set; }
        public string group_name { get; set; }
        public DateTime update_time { get; set; }
        public int user_status { get; set; }
    }
}
