/*
 * Starts the application: it configures log4net from the XML config, keeps .axd handler requests
 * out of MVC routing, and maps the default controller/action/id route. It then creates the shared
 * websocket relay and the database handler, and sets the handler's Message callback to its
 * SendToAll before calling Listen.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using DALBERA.Models;

namespace DALBERA
{
    public class MvcApplication : HttpApplication
    {
        public static UDPWebSocket UDPWS;
        public static NpgsqlHandler NH;

        protected void Application_Start()
        {
            log4net.Config.XmlConfigurator.Configure();
            RouteTable.Routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            RouteTable.Routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "Home", action = "Index", id = UrlParameter.Optional });

            UDPWS = new UDPWebSocket();
            NH = new NpgsqlHandler();
            NH.Message = NH.SendToAll;
            NH.Listen();
        }
    }
}
