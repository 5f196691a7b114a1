/*
 * Sets up Web API routing at startup and adds a binding rule so that any action parameter of type
 * HttpPostedFileBase receives an uploaded file. Register must run once before requests arrive, and
 * attribute routes are mapped before the conventional api/{controller}/{id} route.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Metadata;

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

            // 上传文件(multipart/form-data)交给HttpPostedFileBase参数
            config.ParameterBindingRules.Add(typeof(HttpPostedFileBase), p => new PostedFileBinding(p));
        }
    }

    /// <summary>
    /// 请求上传的文件(HttpContext.Current.Request.Files的第一个)作为参数值,无文件时为null
    /// </summary>
    public class PostedFileBinding : HttpParameterBinding
    {
        public PostedFileBinding(HttpParameterDescriptor descriptor) : base(descriptor) { }

        /// <summary>
        /// Reads from the ASP.NET request rather than the Web API message content, so only the
        /// first uploaded file is bound and any others are ignored. The returned completed task
        /// means binding finishes synchronously.
        /// </summary>
        public override Task ExecuteBindingAsync(ModelMetadataProvider metadataProvider, HttpActionContext actionContext, CancellationToken cancellationToken)
        {
            HttpFileCollection files = HttpContext.Current.Request.Files;
            SetValue(actionContext, files.Count > 0 ? new HttpPostedFileWrapper(files[0]) : null);
            return Task.FromResult(0);
        }
    }
}
