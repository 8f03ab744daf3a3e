using System;
using System.Collections.Generic;

namespace DALBERA.ViewModels
{
    /// <summary>
    /// Search fields of the System pages; a null field does not filter.
    /// </summary>
    public class SystemSearch
    {
        public string group_id { get; set; }
        public string user_name { get; set; }
        public DateTime? _startdate { get; set; }
        public DateTime? _enddate { get; set; }
        public string feedName { get; set; }
        public string coordinate { get; set; }
        public string equipType { get; set; }
        public int? unikey { get; set; }
    }
}
