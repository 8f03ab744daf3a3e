using System;
using System.Collections.Generic;

namespace DALBERA.ViewModels
{
    /// <summary>
    /// One point of an FTU with its live value (text for digital points).
    /// </summary>
    public class EquipHistory
    {
        public string FeedName { get; set; }
        public string Coordinate { get; set; }
        public int? UniKey { get; set; }
        public string SiteName { get; set; }
        public string EquipName { get; set; }
        public string PointName { get; set; }
        public object DataValue { get; set; }
        public string EquipType { get; set; }
    }
}
