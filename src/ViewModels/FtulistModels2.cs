using System;
using System.Collections.Generic;

namespace DALBERA.ViewModels
{
    /// <summary>
    /// The switches (tpclid-loopid) of a code.
    /// </summary>
    public class FtulistModels2
    {
        public List<string> switchs { get; set; }
    }
}
