using System;
using System.Collections.Generic;

namespace DALBERA.ViewModels
{
    /// <summary>
    /// The configuration of one digital or analog point.
    /// </summary>
    public class DAIConfigModels
    {
        public int? Unikey { get; set; }
        public string SiteName { get; set; }
        public string EquipName { get; set; }
        public string PointName { get; set; }
        public string PointUnit { get; set; }
        public string StatusOn { get; set; }
        public string StatusOff { get; set; }
    }
}
