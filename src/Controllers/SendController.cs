/*
 * Accepts WebSocket connections and relays each message one client sends to every other connected
 * client. GetConnect hands the upgraded connection to ProcessRequest, which registers the socket
 * in the static _sockets list, reads whole messages and broadcasts them under _sendLock. The list
 * and the semaphore outlive any single controller instance, so every add, remove and snapshot
 * happens under a lock on the list. SendMsg takes the client side instead: it connects out, sends
 * one object serialized by ObjectToBytes, closes and disposes its socket.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.WebSockets;
using Newtonsoft.Json;

namespace VueWebApi.Controllers
{
    /// <summary>
    /// 消息提醒
    /// </summary>
    [RoutePrefix("Send")]
    [ControllerGroup("消息提醒", "在线接口")]
    public class SendController : ApiController
    {
        private readonly ClientWebSocket webSocket = new ClientWebSocket();

        /// <summary>
        /// A default-constructed CancellationToken never signals, so the SendMsg calls that use it
        /// cannot be cancelled.
        /// </summary>
        private readonly CancellationToken _cancellation = new CancellationToken();

        /// <summary>
        /// 连接socket
        /// </summary>
        /// <param name="clientName"></param>
        /// <returns></returns>
        [HttpGet]
        public HttpResponseMessage GetConnect(string clientName)
        {
            // Registers ProcessRequest to run after the handshake completes; its receive loop
            // keeps going after this action has returned.
            HttpContext.Current.AcceptWebSocketRequest(ProcessRequest);

            return Request.CreateResponse(HttpStatusCode.SwitchingProtocols);
        }

        private async Task ProcessRequest(AspNetWebSocketContext context)
        {
            try
            {
                WebSocket socket = context.WebSocket;
                lock (_sockets)
                {
                    // Added under the lock because other connections read and change the same
                    // static list concurrently.
                    _sockets.Add(socket);
                }

                while (true)
                {
                    // A fresh 1024-byte buffer is created per message, so longer messages arrive
                    // in several chunks.
                    ArraySegment<Byte> buffer = new ArraySegment<Byte>(new Byte[1024]);
                    WebSocketReceiveResult receivedResult;
                    MemoryStream received = new MemoryStream();
                    // Appends each chunk to received until EndOfMessage; a 3000-byte message needs
                    // at least three reads.
                    do
                    {
                        receivedResult = await socket.ReceiveAsync(buffer, CancellationToken.None);
                        received.Write(buffer.Array, 0, receivedResult.Count);
                    } while (!receivedResult.EndOfMessage);
                    // Close frames are handled before the relay step, so a close is never
                    // broadcast to other clients.
                    if (receivedResult.MessageType == WebSocketMessageType.Close)
                    {
                        await socket.CloseAsync(WebSocketCloseStatus.Empty, String.Empty, CancellationToken.None);

                        lock (_sockets)
                        {
                            _sockets.Remove(socket);
                        }
                        break;
                    }

                    // A frame arriving when the state is no longer Open is dropped, and the loop
                    // waits for the next message.
                    if (socket.State == WebSocketState.Open)
                    {
                        // The payload is decoded as UTF-8 and re-encoded, so it is always
                        // forwarded as Text, and invalid byte sequences become U+FFFD.
                        string recvMsg = Encoding.UTF8.GetString(received.ToArray());
                        byte[] recvBytes = Encoding.UTF8.GetBytes(recvMsg);
                        ArraySegment<byte> sendBuffer = new ArraySegment<byte>(recvBytes);
                        WebSocket[] targets;
                        lock (_sockets)
                        {
                            // The snapshot is copied under the lock, so the sends run without
                            // holding it and a concurrent Add or Remove cannot disturb the
                            // foreach.
                            targets = _sockets.ToArray();
                        }
                        // The single-permit semaphore lets only one broadcast send at a time
                        // across all connections, since a WebSocket allows only one outstanding
                        // SendAsync.
                        await _sendLock.WaitAsync();
                        try
                        {
                            foreach (var innerSocket in targets)
                            {
                                // The sender is skipped, so it never receives its own message
                                // back.
                                if (innerSocket != socket)
                                {
                                    await innerSocket.SendAsync(sendBuffer, WebSocketMessageType.Text, true,
                                        CancellationToken.None);
                                }
                            }
                        }
                        finally
                        {
                            // Released in finally so a failed send does not block every later
                            // broadcast.
                            _sendLock.Release();
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                // Any exception in the loop removes this connection from the shared list; the
                // rethrown Exception carries only the original message text.
                lock (_sockets)
                {
                    _sockets.Remove(context.WebSocket);
                }
                throw new Exception(ex.Message);
            }
        }


        /// <summary>
        /// 主动发信息
        /// </summary>
        /// <param name="data"></param>
        private async void SendMsg(object data)
        {
            try
            {
                // 自己方法--连接websocket服务器
                await webSocket.ConnectAsync(new Uri("wss://203.0.113.24:8001/api/Send?clientName=" + 123), _cancellation);

                //发送数据
                byte[] sendBytes = ObjectToBytes(data);
                ArraySegment<byte> bsend = new ArraySegment<byte>(sendBytes);
                // The JSON bytes go out as one complete Binary frame.
                await webSocket.SendAsync(bsend, WebSocketMessageType.Binary, true, _cancellation);



                // 自己方法--主动断开链接
                await webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "1", _cancellation);

                // 释放对象资源 IDispose接口
                webSocket.Dispose();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Serializes with Json.NET and returns the UTF-8 bytes; copying through the MemoryStream
        /// yields the same bytes as jsonBytes.
        /// </summary>
        public static byte[] ObjectToBytes(object obj)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                byte[] jsonBytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(obj));
                ms.Write(jsonBytes, 0, jsonBytes.Length);
                return ms.ToArray();
            }
        }
        /// <summary>
        /// Static, so every controller instance (one per request) sees the same registry of live
        /// sockets.
        /// </summary>
        private static List<WebSocket> _sockets = new List<WebSocket>();
        /// <summary>
        /// Initial and maximum count of 1 make this a mutual-exclusion lock that works with await.
        /// </summary>
        private static readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);
    }
}
