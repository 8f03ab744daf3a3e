/*
 * Holds one setting row as four text fields and a bool. pdefault is a plain bool, so it reads
 * false when unset.
 */
using System;
using System.Collections.Generic;

namespace DALBERA.ViewModels
{
    /// <summary>
    /// One TRANSFORMATIONSETTING row.
    /// </summary>
    public class TransformationSettingModels
    {
        public string pclass { get; set; }
        public string parenttext { get; set; }
        public string ptext { get; set; }
        public string pvariable { get; set; }
        public bool pdefault { get; set; }
    }
}
