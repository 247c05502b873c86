/*
 * Sends an echo over the shared socket to time a round trip in milliseconds, and throws
 * InvalidOperationException when the socket is not connected.
 */
using System;
using System.Diagnostics;
using Talverix.Core.Internal;

namespace Talverix.Core.Public
{
    internal class Echo
    {
        private readonly IAutoConnectSocket talverixAutoConnectSocket;

        internal Echo(IAutoConnectSocket socket)
        {
            talverixAutoConnectSocket = socket;
        }

        public void Send(string body, Action<ITalverixResponse<int>> callback)
        {
            if (!talverixAutoConnectSocket.IsSocketConnected())
                throw new InvalidOperationException("Realtime service is not started.");

            // Started just before sending; EchoRequest stops it when building the response body.
            Stopwatch watch = Stopwatch.StartNew();
            talverixAutoConnectSocket.Send(new EchoRequest(watch, body, callback));
        }
    }
}
