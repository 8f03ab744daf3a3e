using System;
using System.Collections.Generic;

namespace DALBERA.ViewModels
{
    /// <summary>
    /// The digital or analog point range of an FTU.
    /// </summary>
    public class DAILISTModels
    {
        public string Coordinate { get; set; }
        public string FeedName { get; set; }
        public string FtuType { get; set; }
        public int? BeginDi { get; set; }
        public int? NextDi { get; set; }
        public int? BeginAi { get; set; }
        public int? NextAi { get; set; }
    }
}
