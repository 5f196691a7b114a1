using System.Web.Http;

namespace VueWebApi
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // 特性路由
            config.MapHttpAttributeRoutes();

            // 约定路由:SendController没有[Route],按api/Send访问
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );
        }
    }
}
