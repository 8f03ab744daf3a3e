using System;
using System.Collections.Generic;

namespace DALBERA.ViewModels
{
    /// <summary>
    /// One MSGLOG row of the export; the properties stand in the order of its headers.
    /// </summary>
    public class MsgLogDetail
    {
        public int? idx { get; set; }
        public DateTime rectime { get; set; }
        public int? unikey { get; set; }
        public string sitename { get; set; }
        public string pointname { get; set; }
        public string remark { get; set; }
    }
}
