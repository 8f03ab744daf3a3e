using System;
using System.Collections.Generic;

namespace DALBERA.ViewModels
{
    /// <summary>
    /// One recorded value of a point; the export writes the properties in this order.
    /// </summary>
    public class HistoryDetail
    {
        public DateTime Time { get; set; }
        public object DataValue { get; set; }
    }
}
