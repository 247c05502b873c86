/*
 * Realtime socket for one challenge: the constructor stores the challenge id, connectivity id and
 * access token, and two overrides build headers from them for the websocket handshake and for each
 * message. Both header dictionaries are built on first call and cached in fields, then returned as
 * they are while those fields stay non-null.
 */
using Talverix.Core.Public;
using Newtonsoft.Json.Linq;

namespace Talverix.Core.Internal
{
    internal class TalverixRealtime : RealtimeServiceSocket, ITalverixRealtime, IAutoConnectSocket
    {
        private string xTalverixChallengeId;
        private string xTalverixConnectivityId;

        public TalverixRealtimMessageListener RealtimeMassageListener
        {
            // The cast throws InvalidCastException if AbsMessageHandler holds any other handler
            // type.
            get { return (TalverixRealtimMessageListener) AbsMessageHandler; }
            set { AbsMessageHandler = value; }
        }

        internal TalverixRealtime(string accessToken, string serverUrl, string matchId, string connectivityId, IJSON jsonConverter, TalverixConnectionStatusListener connectionStatusListener = null)
        : base(serverUrl, jsonConverter, "realtime")
        {
            xTalverixChallengeId = matchId;
            xTalverixConnectivityId = connectivityId;
            // Set before any headers are built, since the handshake headers read AccessToken.
            AccessToken = accessToken;
            ConnectionStatusListener = connectionStatusListener;
            // Every new instance starts with a fresh listener, replacing any handler the base may
            // hold.
            RealtimeMassageListener = new TalverixRealtimMessageListener();
        }

        internal override System.Collections.Generic.IDictionary<string, string> PerStompMessageHeaders()
        {
            if (_stompMessageHeaders == null)
                _stompMessageHeaders = new System.Collections.Generic.Dictionary<string, string>
                {
                    {"X-Talverix-Challenge-Id", xTalverixChallengeId},
                    {"X-Talverix-Connectivity-Id", xTalverixConnectivityId}
                };

            return _stompMessageHeaders;
        }

        internal override System.Collections.Generic.IDictionary<string, string> WebsocketHandshakeHeaders()
        {
            // The handshake uses the header name X-Talverix-Realtime-Challenge-Id, while the
            // per-message headers use X-Talverix-Challenge-Id, both with the same challenge id
            // value.
            if (_handshakeHeaders == null)
                _handshakeHeaders = new System.Collections.Generic.Dictionary<string, string>
                {
                    {"X-Talverix-Realtime-Challenge-Id", xTalverixChallengeId},
                    {"X-Talverix-Connectivity-Id", xTalverixConnectivityId},
                    {"Authorization-Bearer", AccessToken}
                };

            return _handshakeHeaders;
        }

        /// <summary>
        /// The base hook is overridden with an empty body, so nothing runs here after a callback.
        /// </summary>
        internal override void OnAfterCallbackCall(JToken jsonData)
        {
        }
    }
}
