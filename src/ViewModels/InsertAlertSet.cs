/*
 * Carries posted alert setting fields. They match the ALERTSET columns one for one, in kind and
 * nullability, except aset_id and aset_date, which this class lacks.
 */
using System;
using System.Collections.Generic;

namespace DALBERA.ViewModels
{
    /// <summary>
    /// An alert setting as the page posts it.
    /// </summary>
    public class InsertAlertSet
    {
        public string FeedName { get; set; }
        public string DeviceCoor { get; set; }
        public string DeviceType { get; set; }
        public int? DeviceKey { get; set; }
        public string DevicePointName { get; set; }
        public string Con { get; set; }
        public string Para { get; set; }
        public string Level { get; set; }
        public string Obj { get; set; }
        public string Estab { get; set; }
        public bool? Status { get; set; }
    }
}
