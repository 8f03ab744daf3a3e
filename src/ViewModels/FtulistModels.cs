/*
 * Holds four text properties and no logic; each stays null until set.
 */
using System;
using System.Collections.Generic;

namespace DALBERA.ViewModels
{
    /// <summary>
    /// One FTULIST row.
    /// </summary>
    public class FtulistModels
    {
        public string tpclid { get; set; }
        public string loopid { get; set; }
        public string codetxt1 { get; set; }
        public string codetxt2 { get; set; }
    }
}
