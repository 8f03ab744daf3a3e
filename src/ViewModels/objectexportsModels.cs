/*
 * Holds three fields. defaultvalue is a plain bool and reads false when not set.
 */
using System;
using System.Collections.Generic;

namespace DALBERA.ViewModels
{
    /// <summary>
    /// An export setting.
    /// </summary>
    public class objectexportsModels
    {
        public string parameter { get; set; }
        public string text { get; set; }
        public bool defaultvalue { get; set; }
    }
}
