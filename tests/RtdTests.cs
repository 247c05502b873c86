using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.AspNetCore.Builder;
using Talverix.Core.Internal;
using Talverix.Core.Public;
using Xunit;

namespace Talverix.Tests
{
    public class RtdTests : IDisposable
    {
        private readonly WebApplication server = Harness.InitWithServer();

        public void Dispose()
        {
            Harness.StopServer(server);
        }

        [Fact]
        public void RtdGivesTheRoundTripOnceConnectedAndMinusOneForAnErrorReply()
        {
            var notStarted = Assert.Throws<InvalidOperationException>(() => TalverixConnectivityMonitor.RTD(time => { }));
            Assert.Equal("Realtime service is not started.", notStarted.Message);
            // RTD refuses to run until the socket is up, so frames are played until it connects.
            Harness.RunFrames(() => TalverixClient.Connectivity.IsSocketConnected());

            int? roundTrip = null;
            TalverixConnectivityMonitor.RTD(time => roundTrip = time, "ping");
            Harness.RunFrames(() => roundTrip != null);
            Assert.True(roundTrip >= 0);

            // Sent to a destination that the server lacks, the echo gets an exception reply.
            var socket = (RealtimeServiceSocket)TalverixClient.Connectivity;
            // The echo is queued and its destination rewritten under one lock on sendQueue, so
            // code locking the same queue cannot send it between the two steps.
            lock (socket.sendQueue)
            {
                TalverixConnectivityMonitor.RTD(time => roundTrip = time);
                socket.sendQueue.Peek().Destination = "/app/missing";
            }
            Harness.RunFrames(() => roundTrip < 0);
            Assert.Equal(-1, roundTrip);
        }

        [Fact]
        public void ExceptionReplyBecomesAnErrorAndRepliesToUnknownIdsAreDropped()
        {
            var socket = (RealtimeServiceSocket)TalverixClient.Connectivity;
            var responses = new List<ITalverixResponse<int>>();
            // A pending echo is planted under the id that the replies carry, without any socket
            // traffic.
            socket.pendingRequests.Add("echo-1", new EchoRequest(Stopwatch.StartNew(), "", responses.Add));
            const string reply = "{\"_type\": \".ExceptionResponse\", \"clientRequestId\": \"echo-1\", \"exception\": {\"code\": 404, \"message\": \"No destination\"}}";

            socket.OnTalverixRealtimeMessage(reply);
            // The second copy finds no pending entry left under echo-1, as the single response
            // shows.
            socket.OnTalverixRealtimeMessage(reply);
            socket.OnTalverixRealtimeMessage(reply.Replace("echo-1", "echo-2"));
            // Callbacks reach the list only when a frame runs the dispatcher.
            TalverixClient.Dispatcher.gameObject.SendMessage("Update");

            var response = Assert.Single(responses);
            Assert.False(response.Successful);
            Assert.Equal(404, response.Code);
            Assert.Equal("No destination", response.Message);
        }
    }
}
