// Stand-in for the SignalR server's HTTP transport (see Hub.cs): a small endpoint under /signalr.
//   POST /signalr/connect                                   -> {"connectionId":"..."}
//   POST /signalr/send?connectionId=…&hub=ChatHub&method=…  body: JSON array of the arguments
//   GET  /signalr/poll?connectionId=…[&timeout=seconds]     -> [{"method":"loginUser","args":[…]}, …]
//   POST /signalr/disconnect?connectionId=…
// A hub method runs on a new hub instance whose Context carries the caller's connection id; what
// it sends a client waits on that client's connection until the client polls.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Routing;

namespace Microsoft.AspNet.SignalR
{
    public static class HubRouteExtensions
    {
        /// <summary>Registers the /signalr endpoint.</summary>
        public static void MapHubs(this RouteCollection routes)
        {
            // SignalR's own MapHubs also serves the generated /signalr/hubs client script and its
            // negotiate and transport protocol. This route answers only the connect, send, poll
            // and disconnect actions handled in ProcessRequest.
            routes.Add(new Route("signalr/{action}", new HubEndpoint()));
        }
    }

    public class HubEndpoint : IRouteHandler, IHttpHandler
    {
        public bool IsReusable
        {
            get { return true; }
        }

        public IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            return this;
        }

        public void ProcessRequest(HttpContext context)
        {
            string action = (string)context.Request.RequestContext.RouteData.Values["action"];
            string connectionId = context.Request.QueryString["connectionId"];
            object result;
            BlockingCollection<HubMessage> queue = null;
            if (action != "connect" && (connectionId == null || !HubConnectionContext.Connections.TryGetValue(connectionId, out queue)))
            {
                context.Response.StatusCode = 404;
                result = new { error = "unknown connection" };
            }
            else if (action == "connect")
            {
                connectionId = Guid.NewGuid().ToString("N");
                HubConnectionContext.Connections[connectionId] = new BlockingCollection<HubMessage>();
                result = new { connectionId };
            }
            else if (action == "send")
            {
                result = Invoke(context, connectionId);
            }
            else if (action == "poll")
            {
                result = Poll(queue, context.Request.QueryString["timeout"]);
            }
            else if (action == "disconnect")
            {
                HubConnectionContext.Connections.TryRemove(connectionId, out queue);
                result = new { connectionId };
            }
            else
            {
                context.Response.StatusCode = 404;
                result = new { error = "unknown action" };
            }
            context.Response.ContentType = "application/json";
            context.Response.Write(JsonConvert.SerializeObject(result));
        }

        private static object Invoke(HttpContext context, string connectionId)
        {
            string hubName = context.Request.QueryString["hub"];
            string methodName = context.Request.QueryString["method"];
            Type hubType = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .FirstOrDefault(t => typeof(Hub).IsAssignableFrom(t) && !t.IsAbstract && string.Equals(t.Name, hubName, StringComparison.OrdinalIgnoreCase));
            MethodInfo method = hubType == null ? null : hubType.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => string.Equals(m.Name, methodName, StringComparison.OrdinalIgnoreCase));
            if (method == null)
            {
                context.Response.StatusCode = 404;
                return new { error = "unknown hub method " + hubName + "." + methodName };
            }
            string body = new System.IO.StreamReader(context.Request.InputStream).ReadToEnd();
            JArray args = string.IsNullOrWhiteSpace(body) ? new JArray() : JArray.Parse(body);
            ParameterInfo[] parameters = method.GetParameters();
            object[] values = parameters.Select((p, i) => i < args.Count ? args[i].ToObject(p.ParameterType) : null).ToArray();
            Hub hub = (Hub)Activator.CreateInstance(hubType);
            hub.Context = new HubCallerContext(connectionId);
            try
            {
                return new { result = method.Invoke(hub, values) };
            }
            catch (TargetInvocationException e)
            {
                context.Response.StatusCode = 500;
                return new { error = e.InnerException.Message };
            }
        }

        private static List<HubMessage> Poll(BlockingCollection<HubMessage> queue, string timeout)
        {
            List<HubMessage> messages = new List<HubMessage>();
            HubMessage message;
            int seconds = string.IsNullOrEmpty(timeout) ? 10 : int.Parse(timeout);
            if (queue.TryTake(out message, TimeSpan.FromSeconds(seconds)))
            {
                messages.Add(message);
                while (queue.TryTake(out message))
                {
                    messages.Add(message);
                }
            }
            return messages;
        }
    }
}
