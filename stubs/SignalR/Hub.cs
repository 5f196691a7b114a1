// Stand-in for the SignalR server (Microsoft.AspNet.SignalR): NuGet serves no SignalR server
// package that runs here (Microsoft.AspNet.SignalR.Core needs Owin, which isn't served). It holds
// only what Hubs/ChatHub.cs uses: Hub with Clients (All, Client, Clients) and Context.ConnectionId.
// A message sent to a client is queued on its connection; HubEndpoint.cs hands it on over HTTP.
using Newtonsoft.Json.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace Microsoft.AspNet.SignalR
{
    public abstract class Hub
    {
        public HubConnectionContext Clients { get; set; } = new HubConnectionContext();
        public HubCallerContext Context { get; set; }
    }

    public class HubCallerContext
    {
        public string ConnectionId { get; private set; }

        public HubCallerContext(string connectionId)
        {
            ConnectionId = connectionId;
        }
    }

    /// <summary>A message that a hub sent to a client: the client method's name and its arguments.</summary>
    public class HubMessage
    {
        public string method { get; set; }
        public JArray args { get; set; }
    }

    public class HubConnectionContext
    {
        /// <summary>Open connections, each with the messages waiting for its client.</summary>
        internal static readonly ConcurrentDictionary<string, BlockingCollection<HubMessage>> Connections =
            new ConcurrentDictionary<string, BlockingCollection<HubMessage>>();

        public dynamic All
        {
            get { return new ClientProxy(Connections.Keys.ToList()); }
        }

        public dynamic Client(string connectionId)
        {
            return new ClientProxy(new List<string> { connectionId });
        }

        public dynamic Clients(IList<string> connectionIds)
        {
            return new ClientProxy(connectionIds);
        }

        private class ClientProxy : DynamicObject
        {
            private readonly IList<string> connectionIds;

            public ClientProxy(IList<string> connectionIds)
            {
                this.connectionIds = connectionIds;
            }

            public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
            {
                foreach (string id in connectionIds)
                {
                    BlockingCollection<HubMessage> queue;
                    if (id != null && Connections.TryGetValue(id, out queue))
                    {
                        // the arguments as they are now, not as the objects may later become
                        queue.Add(new HubMessage { method = binder.Name, args = JArray.FromObject(args) });
                    }
                }
                result = null;
                return true;
            }
        }
    }
}
