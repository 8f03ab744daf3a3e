using System;
using System.Collections.Generic;

namespace DALBERA.ViewModels
{
    /// <summary>
    /// A tree setting with its children.
    /// </summary>
    public class treeobjectsModel
    {
        public string parenttext { get; set; }
        public List<Childrenobject> childrenobjects { get; set; }
    }
}
