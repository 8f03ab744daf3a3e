using System;
using System.Collections.Generic;

namespace DALBERA.ViewModels
{
    /// <summary>
    /// One right of a group, as the group page posts it.
    /// </summary>
    public class AuthGroup
    {
        public int group_id { get; set; }
        public string group_name { get; set; }
        public int permitsno { get; set; }
        public int permit_id { get; set; }
    }
}
