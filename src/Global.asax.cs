/*
 * Starts the application: it loads the log4net configuration, registers Web API, gives every route
 * present at that point a session-capable handler, and then adds the /signalr route. Later, before
 * each request's handler runs, a Web API handler without session state is remapped to one that has
 * it.
 */
using Microsoft.AspNet.SignalR;
using System;
using System.Web;
using System.Web.Http;
using System.Web.Http.WebHost;
using System.Web.Routing;
using System.Web.SessionState;

namespace VueWebApi
{
    public class WebApiApplication : HttpApplication
    {
        protected void Application_Start()
        {
            log4net.Config.XmlConfigurator.Configure();
            GlobalConfiguration.Configure(WebApiConfig.Register);
            // 所有路由使用带Session的处理程序(LoginController写HttpContext.Current.Session)
            foreach (RouteBase route in RouteTable.Routes)
            {
                Route webRoute = route as Route;
                if (webRoute != null)
                {
                    webRoute.RouteHandler = new SessionControllerRouteHandler();
                }
            }
            // 消息推送(Hubs/ChatHub)
            RouteTable.Routes.MapHubs();
        }

        /// <summary>
        /// Mono仍以不带Session的HttpControllerHandler处理特性路由,这里换成SessionRouteHandler
        /// </summary>
        protected void Application_PostResolveRequestCache(object sender, EventArgs e)
        {
            if (Context.Handler is HttpControllerHandler && !(Context.Handler is IRequiresSessionState))
            {
                Context.RemapHandler(new SessionRouteHandler(Request.RequestContext.RouteData));
            }
        }
    }
}
