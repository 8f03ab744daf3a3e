/*
 * Serves the chart page: Index returns its default view with no model and no session check.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace DALBERA.Controllers
{
    public class ChartSysController : Controller
    {
        // GET: ChartSys
        public ActionResult Index()
        {
            return View();
        }


    }
}
