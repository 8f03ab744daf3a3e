using System;
using System.Collections.Generic;

namespace DALBERA.ViewModels
{
    /// <summary>
    /// One page of a list: Current counts from 1, Total is the number of pages.
    /// </summary>
    public class PaginationViewModel
    {
        public IEnumerable<object> Data { get; set; }
        public int Current { get; set; }
        public int Limit { get; set; }
        public int Count { get; set; }
        public int Total { get; set; }
    }
}
