using System.Web.Mvc;

namespace DALBERA.Helpers
{
    /// <summary>
    /// Builds the JSON answers of the System and Feeder actions: flag, message, data and extra.
    /// </summary>
    public class JsonRtnManager
    {
        public JsonResult JsonSuccessReturn(object data, string message, object extra)
        {
            return new JsonResult
            {
                Data = new { flag = true, message, data, extra },
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        public JsonResult JsonErrorReturn(string message)
        {
            return new JsonResult
            {
                Data = new { flag = false, message },
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }
    }
}
