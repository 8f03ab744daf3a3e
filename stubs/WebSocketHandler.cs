// Stand-in for the maker's SocketController library (not served by any registry): keeps each
// accepted websocket open until its page closes it, and sends a message to all of them.
using System;
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using System.Web.WebSockets;

namespace SocketController
{
    public class WebSocketHandler
    {
        private readonly ConcurrentDictionary<WebSocket, bool> sockets = new ConcurrentDictionary<WebSocket, bool>();

        public Task Handler(AspNetWebSocketContext context)
        {
            return Hold(context.WebSocket);
        }

        private async Task Hold(WebSocket socket)
        {
            sockets[socket] = true;
            byte[] buffer = new byte[4096];
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                        await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                }
            }
            finally
            {
                bool removed;
                sockets.TryRemove(socket, out removed);
            }
        }

        public async Task SendToAll(byte[] message, int count)
        {
            foreach (WebSocket socket in sockets.Keys)
            {
                if (socket.State == WebSocketState.Open)
                    await socket.SendAsync(new ArraySegment<byte>(message, 0, count), WebSocketMessageType.Text, true, CancellationToken.None);
            }
        }
    }
}
