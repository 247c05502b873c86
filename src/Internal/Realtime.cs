/*
 * Realtime specializes the socket base for the "realtime" websocket, using the challenge and
 * connectivity ids given at construction. It builds the handshake headers, which carry the access
 * token passed to Start, and the per-message headers that go on every STOMP SEND. The listener
 * property stores its value in the base class's AbsMessageHandler, which routes pushed messages.
 */
using System.Collections;
using System.Collections.Generic;
using Talverix.Core.Public;

namespace Talverix.Core.Internal
{
    internal class Realtime :
        RealtimeServiceSocket,
        ITalverixRealtime
    {
        private string xTalverixChallengeId;
        private string xTalverixConnectivityId;

        public TalverixRealtimMessageListener RealtimeMassageListener
        {
            // The cast throws InvalidCastException if AbsMessageHandler was set through the base
            // to a different handler type.
            get { return (TalverixRealtimMessageListener)AbsMessageHandler; }
            set { AbsMessageHandler = value; }
        }

        internal Realtime(string serverUrl, string matchId, string connectivityId, IJSON jsonConverter, TalverixConnectionStatusListener connectionStatusListener = null) : base(serverUrl, jsonConverter, "realtime")
        {
            xTalverixChallengeId = matchId;
            xTalverixConnectivityId = connectivityId;
            ConnectionStatusListener = connectionStatusListener;
            // A default listener is installed so that OnPushedMessage has a handler before the
            // caller assigns one.
            RealtimeMassageListener = new TalverixRealtimMessageListener();
        }

        internal override IDictionary<string, string> PerStompMessageHeaders()
        {
            IDictionary<string, string> extraMessageHeaders = new Dictionary<string, string>();
            extraMessageHeaders.Add("X-Talverix-Challenge-Id", xTalverixChallengeId);
            extraMessageHeaders.Add("X-Talverix-Connectivity-Id", xTalverixConnectivityId);
            return extraMessageHeaders;
        }

        internal override IDictionary<string, string> WebsocketHandshakeHeaders(string accessToken)
        {
            IDictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("X-Talverix-Realtime-Challenge-Id", xTalverixChallengeId);
            headers.Add("X-Talverix-Connectivity-Id", xTalverixConnectivityId);
            headers.Add("Authorization-Bearer", accessToken);
            return headers;
        }

        /// <summary>
        /// Nothing is needed after a response callback is dispatched for this socket type.
        /// </summary>
        internal override void OnAfterCallbackCall(TalverixJNode jsonData)
        {
        }
    }
}
