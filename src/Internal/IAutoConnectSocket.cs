/*
 * Describes a socket that can be started, stopped, queried for loop and connection state, forced
 * to reconnect, given a token, and used to send requests.
 */
using Talverix.Core.Public;

namespace Talverix.Core.Internal
{
    internal interface IAutoConnectSocket
    {
        TalverixConnectionStatusListener ConnectionStatusListener { get; set; }
        void Start();
        bool IsLooperRunning();
        bool IsSocketConnected();
        void Stop();
        void Send(AbsRealtimeServiceRequest request);
        void ForceReconnectSocket();
        string AccessToken { set; }
    }
}
