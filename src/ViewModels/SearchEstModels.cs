using System;
using System.Collections.Generic;

namespace DALBERA.ViewModels
{
    /// <summary>
    /// One state estimation row; the export writes the properties in this order.
    /// </summary>
    public class SearchEstModels
    {
        public int Id { get; set; }
        public string Feederid { get; set; }
        public string Coor { get; set; }
        public string Loopid { get; set; }
        public string spsType { get; set; }
        public DateTime estTime { get; set; }
        public string VR { get; set; }
        public string VS { get; set; }
        public string VT { get; set; }
        public string IR { get; set; }
        public string IS { get; set; }
        public string IT { get; set; }
    }
}
