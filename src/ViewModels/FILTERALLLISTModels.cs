/*
 * Holds one filtered message row and has no logic. TIME, KEY and STATUS are nullable, so empty
 * columns stay null. ID and LOGIC are plain ints and read 0 when not set.
 */
using System;
using System.Collections.Generic;

namespace DALBERA.ViewModels
{
    /// <summary>
    /// One FILTERLIST row with the remark of its filter logic.
    /// </summary>
    public class FILTERALLLISTModels
    {
        public int ID { get; set; }
        public DateTime? TIME { get; set; }
        public int? KEY { get; set; }
        public string SNAME { get; set; }
        public string ENAME { get; set; }
        public string PNAME { get; set; }
        public string REMARK { get; set; }
        public string LEVEL { get; set; }
        public int LOGIC { get; set; }
        public bool? STATUS { get; set; }
        public string LOGICDES { get; set; }
        public string Coor { get; set; }
    }
}
