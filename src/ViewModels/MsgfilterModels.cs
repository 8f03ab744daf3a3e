using System;
using System.Collections.Generic;

namespace DALBERA.ViewModels
{
    /// <summary>
    /// A message filter rule; yorz is y for 操作對應 and z for 控制失敗.
    /// </summary>
    public class MsgfilterModels
    {
        public int logic { get; set; }
        public string t { get; set; }
        public string x { get; set; }
        public string yorz { get; set; }
        public string scenario { get; set; }
        public string description { get; set; }
        public string estab { get; set; }
        public bool? triggeralarm { get; set; }
        public bool? status { get; set; }
        public bool? logicdelete { get; set; }
    }
}
