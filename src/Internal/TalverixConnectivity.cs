using System.Collections.Generic;

namespace Talverix.Core.Internal
{
    /// <summary>
    /// The socket that the SDK keeps connected for the whole run. The connectivity id travels in
    /// the handshake headers and in every STOMP message, the access token in the handshake only.
    /// </summary>
    internal class TalverixConnectivity :
        RealtimeServiceSocket,
        IAutoConnectSocket
    {
        private readonly string xTalverixConnectivityId;
        private string accessToken;

        public string AccessToken
        {
            set { accessToken = value; }
        }

        internal TalverixConnectivity(string serverUrl, string connectivityId, IJSON jsonConverter) : base(serverUrl, jsonConverter, "connectivity")
        {
            xTalverixConnectivityId = connectivityId;
        }

        public void Start()
        {
            Start(accessToken);
        }

        /// <summary>
        /// Starts again, so the next handshake carries the access token set since.
        /// </summary>
        public void ForceReconnectSocket()
        {
            Start(accessToken);
        }

        internal override IDictionary<string, string> PerStompMessageHeaders()
        {
            IDictionary<string, string> extraMessageHeaders = new Dictionary<string, string>();
            extraMessageHeaders.Add("X-Talverix-Connectivity-Id", xTalverixConnectivityId);
            return extraMessageHeaders;
        }

        internal override IDictionary<string, string> WebsocketHandshakeHeaders(string accessToken)
        {
            IDictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("X-Talverix-Connectivity-Id", xTalverixConnectivityId);
            headers.Add("Authorization-Bearer", accessToken);
            return headers;
        }

        internal override void OnAfterCallbackCall(TalverixJNode jsonData)
        {
        }
    }
}
