/*
 * Returns the default view for Index, passing no model.
 */
using System.Web.Mvc;


namespace DALBERA.Controllers
{
    public class MsgMaController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }
    }
}
