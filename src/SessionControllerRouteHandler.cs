/*
 * Lets Web API controllers use ASP.NET session state: a route set up with
 * SessionControllerRouteHandler gets a SessionRouteHandler, and its IRequiresSessionState marker
 * makes the runtime load session for that request.
 */
using System.Web;
using System.Web.Http.WebHost;
using System.Web.Routing;
using System.Web.SessionState;

namespace VueWebApi
{

    // This controller route handler
    public class SessionControllerRouteHandler : HttpControllerRouteHandler
    {
        protected override IHttpHandler GetHttpHandler(RequestContext
                                    requestContext)
        {
            // A new handler is built for each request from that request's route data.
            return new SessionRouteHandler(requestContext.RouteData);
        }
    }


    // This route handler handles the requests
    public class SessionRouteHandler :
        HttpControllerHandler, IRequiresSessionState
    {
        /// <summary>
        /// Adds no behavior of its own; the constructor only passes the route data to
        /// HttpControllerHandler.
        /// </summary>
        public SessionRouteHandler(RouteData routeData)
               : base(routeData)
        { }
    }

}
