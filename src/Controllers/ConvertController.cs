/*
 * Serves the feeder-allocation pages. Both Index actions require a user id in the session and
 * redirect to the home page without one; otherwise they pass a FeederAllocation model to the view.
 * The other three actions return their views with no check.
 */
using DALBERA.Models;
using System;
using System.Web;
using System.Web.Mvc;

namespace DALBERA.Controllers
{
    public class ConvertController : Controller
    {

        /// <summary>
        /// 轉饋所輸出CSV檔
        /// </summary>
        /// <returns></returns>
        public ActionResult Index()
        {
            // The cast gives null when the session key is absent, so a missing id and an empty id
            // both lead to the redirect.
            if (string.IsNullOrEmpty((string)Session["CURRENTUSERID"]))
            {
                return Redirect("~/Home/Index");
            }
            else
            {

                FeederAllocation vm = new FeederAllocation { };
                return View(vm);
            }

        }
        [HttpGet]
        public ActionResult Index(string Method, string Value)
        {
            if (string.IsNullOrEmpty((string)Session["CURRENTUSERID"]))
            {
                return Redirect("~/Home/Index");
            }
            else
            {

                // Method and Value come straight from the request without checks, so either one
                // may be null in the model.
                FeederAllocation vm = new FeederAllocation { Method = Method, Value = Value };
                return View(vm);
            }

        }
        /// <summary>
        /// 通訊位置比對
        /// </summary>
        /// <returns></returns>
        public ActionResult CommPosCompare()
        {
            return View();
        }
        /// <summary>
        /// 饋線接線圖顯示
        /// </summary>
        /// <returns></returns>
        public ActionResult FeederLineDiagram()
        {
            return View();
        }
        /// <summary>
        /// 轉饋所設定
        /// </summary>
        /// <returns></returns>
        public ActionResult SetConvert()
        {
            return View();
        }
    }
}
