/*
 * Bridges browser websockets and UDP. Each websocket connection gets its own UdpClient on a port
 * the system picks. Every message read from the browser is sent as a datagram to each endpoint in
 * the static ClientPoints map, which all connections share and addToClientPoints fills. Every
 * datagram arriving on that connection's UdpClient goes back to the browser as one text message.
 * The two loops run side by side, and both stop once the socket leaves the Open state.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using System.Web.WebSockets;

namespace DALBERA.Models
{
    /// <summary>
    /// Relays the map page's websocket to the UDP endpoints that the users gave at login, and
    /// their answers back. Only the handler method touches AspNetWebSocketContext: a field,
    /// closure or async state of that type fails to load on Mono.
    /// </summary>
    public class UDPWebSocket
    {
        private static readonly ConcurrentDictionary<string, IPEndPoint> ClientPoints = new ConcurrentDictionary<string, IPEndPoint>();

        public static void addToClientPoints(string userId, IPEndPoint point)
        {
            // A repeated user id overwrites the earlier endpoint instead of throwing.
            ClientPoints[userId] = point;
        }

        public Task UDPWebSocketHandler(AspNetWebSocketContext context)
        {
            return Relay(context.WebSocket);
        }

        private async Task Relay(WebSocket socket)
        {
            using (UdpClient udp = new UdpClient(0))
            {
                Task fromUdp = RelayFromUdp(udp, socket);
                // Each ReceiveAsync fills at most 8192 bytes. A longer browser message arrives in
                // several reads, and each read goes out as its own datagram.
                byte[] buffer = new byte[8192];
                while (socket.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                        break;
                    }
                    foreach (IPEndPoint point in ClientPoints.Values)
                        await udp.SendAsync(buffer, result.Count, point);
                }
            }
        }

        private static async Task RelayFromUdp(UdpClient udp, WebSocket socket)
        {
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    UdpReceiveResult received = await udp.ReceiveAsync();
                    await socket.SendAsync(new ArraySegment<byte>(received.Buffer), WebSocketMessageType.Text, true, CancellationToken.None);
                }
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
