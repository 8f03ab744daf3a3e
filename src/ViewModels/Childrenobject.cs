using System;
using System.Collections.Generic;

namespace DALBERA.ViewModels
{
    /// <summary>
    /// A child of a tree setting.
    /// </summary>
    public class Childrenobject
    {
        public string parameter { get; set; }
        public string childtext { get; set; }
        public bool defaultvalue { get; set; }
    }
}
