using System;
using System.Collections.Generic;

namespace DALBERA.ViewModels
{
    /// <summary>
    /// One row of the user action log with its record type name.
    /// </summary>
    public class Log
    {
        public int recordsno { get; set; }
        public string user_name { get; set; }
        public DateTime? update_time { get; set; }
        public string record_type { get; set; }
    }
}
