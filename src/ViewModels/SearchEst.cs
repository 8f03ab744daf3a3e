using System;
using System.Collections.Generic;

namespace DALBERA.ViewModels
{
    /// <summary>
    /// Filter of the state estimation list; times are text.
    /// </summary>
    public class SearchEst
    {
        public string FeedName { get; set; }
        public string Coor { get; set; }
        public string Type { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
    }
}
