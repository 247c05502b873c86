/*
 * Runs a STOMP client session over a ClientWebSocket and reports it through the callbacks given to
 * the constructor. Connect opens the websocket, starts a receive loop for that socket and sends
 * CONNECT; the loop joins pieces into whole frames, and OnFrame maps CONNECTED, MESSAGE and ERROR
 * to onOpen, onMessage and onError. When the loop ends it clears the connected flag, disposes its
 * socket and calls onClose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TalverixAndroidFake
{
    /// <summary>
    /// STOMP 1.2 over a websocket. Connect waits until the websocket is open and CONNECT is sent;
    /// the frames that arrive are read on a task of their own and handed to the callbacks.
    /// </summary>
    internal class TalverixStompWebSocket
    {
        internal readonly string Url;
        /// <summary>
        /// Starts error texts: with "connectivity" a failure reads "connectivity websocket failed:
        /// ...".
        /// </summary>
        private readonly string websocketType;
        /// <summary>
        /// The callbacks run on the receive loop's thread, or for Connect's failures on the
        /// caller's, not on Unity's main thread.
        /// </summary>
        private readonly Action onOpen;
        private readonly Action onClose;
        private readonly Action<string> onMessage;
        private readonly Action<string> onError;
        private readonly object sendLock = new object();

        private ClientWebSocket webSocket;
        // True from the CONNECTED frame until the websocket closes.
        private volatile bool connected;

        internal TalverixStompWebSocket(string url, string websocketType, Action onOpen, Action onClose, Action<string> onMessage, Action<string> onError)
        {
            Url = url;
            this.websocketType = websocketType;
            this.onOpen = onOpen;
            this.onClose = onClose;
            this.onMessage = onMessage;
            this.onError = onError;
        }

        internal bool IsOpen()
        {
            return connected;
        }

        internal void Connect(IDictionary<string, string> handshakeHeaders, IDictionary<string, string> stompHeaders)
        {
            // A websocket that is open but still waits for CONNECTED is not opened again.
            if (webSocket != null && webSocket.State == WebSocketState.Open)
                return;

            try
            {
                var socket = new ClientWebSocket();
                foreach (var header in handshakeHeaders)
                    socket.Options.SetRequestHeader(header.Key, header.Value ?? "");
                var uri = new Uri(Url);
                // Blocks the caller until the handshake ends; Wait wraps a failure in an
                // AggregateException, which GetBaseException unwraps below.
                socket.ConnectAsync(uri, CancellationToken.None).Wait();
                // Set only after the handshake succeeds, so a failed attempt keeps the previous
                // socket.
                webSocket = socket;
                // Given the socket itself, not the field, so a later Connect does not redirect
                // this loop; started before CONNECT goes out, so it is already reading when
                // CONNECTED arrives.
                Task.Run(() => Receive(socket));

                var connectHeaders = new Dictionary<string, string>(stompHeaders);
                connectHeaders["accept-version"] = "1.2";
                connectHeaders["host"] = uri.Host;
                SendMessage(new StompMessage("CONNECT", connectHeaders, ""));
            }
            catch (Exception e)
            {
                onError(websocketType + " websocket failed: " + e.GetBaseException().Message);
            }
        }

        /// <summary>
        /// Needs a socket from an earlier successful Connect; unlike Connect, a failure here
        /// reaches the caller from Wait.
        /// </summary>
        internal void SendMessage(StompMessage message)
        {
            var bytes = Encoding.UTF8.GetBytes(message.ToString());
            // ClientWebSocket allows one send at a time, so calls from several threads take turns
            // here.
            lock (sendLock)
            {
                webSocket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
            }
        }

        internal void SendDisconnectStompMessage()
        {
            SendMessage(new StompMessage("DISCONNECT", new Dictionary<string, string>(), ""));
        }

        private async Task Receive(ClientWebSocket socket)
        {
            // A frame longer than the buffer arrives in pieces: 10000 bytes come as 4096, 4096 and
            // 1808, and only the last has EndOfMessage.
            var buffer = new byte[4096];
            var frame = new MemoryStream();
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    var result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                        break;
                    }

                    frame.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage)
                        continue;
                    // Decoding the joined bytes, not each piece, keeps a UTF-8 character split
                    // across pieces intact.
                    OnFrame(Encoding.UTF8.GetString(frame.ToArray()));
                    frame.SetLength(0);
                }
            }
            catch (Exception e)
            {
                onError(websocketType + " websocket failed: " + e.GetBaseException().Message);
            }

            // Reached after a close as well as after a caught error.
            connected = false;
            socket.Dispose();
            onClose();
        }

        /// <summary>
        /// Other commands, e.g. RECEIPT, are ignored.
        /// </summary>
        private void OnFrame(string frame)
        {
            try
            {
                var message = StompMessage.Parse(frame);
                if (message.Command == "CONNECTED")
                {
                    connected = true;
                    onOpen();
                }
                else if (message.Command == "MESSAGE")
                    onMessage(message.Body);
                else if (message.Command == "ERROR")
                    onError(message.Body);
            }
            catch (Exception e)
            {
                // A frame that cannot be read or handled leaves the connection as it is.
                onError(websocketType + " frame not handled: " + e.Message);
            }
        }
    }
}
