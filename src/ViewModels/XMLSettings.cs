using System;
using System.Collections.Generic;

namespace DALBERA.ViewModels
{
    /// <summary>
    /// The export and tree settings of the REST page.
    /// </summary>
    public class XMLSettings
    {
        public List<objectexportsModels> objectexports { get; set; }
        public List<treeobjectsModel> treeobjects { get; set; }
    }
}
