/*
 * Holds the search fields and has no logic. Every numeric field is int?, so a field left out of
 * the request binds to null. Times stay text and are not parsed here.
 */
using System;
using System.Collections.Generic;

namespace DALBERA.ViewModels
{
    /// <summary>
    /// Filter of the Feeder lists; times are text, -999 means all.
    /// </summary>
    public class SearchFilter
    {
        public int? Logic { get; set; }
        public int? Res { get; set; }
        public string DeviceNo { get; set; }
        public string DeviceName { get; set; }
        public string Level { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string FeedName { get; set; }
        public string Coor { get; set; }
        public string Estab { get; set; }
        public int? ASetID { get; set; }
        public string DAType { get; set; }
        public int? Unikey { get; set; }
        public string EquipName { get; set; }
    }
}
