/*
 * Public round-trip check: RTD sends an echo and reports the milliseconds, or -1 when the response
 * is unsuccessful.
 */
using System;
using Talverix.Core.Internal;

namespace Talverix.Core.Public
{
    public static class TalverixConnectivityMonitor
    {
        private static Echo _echo;

        public static void RTD(Action<int> callbcak, string body = "")
        {
            // Echo.Send throws before any callback if the socket is not connected.
            Echo.Send(body, (response) => callbcak.CallIfNotNull(response.Successful ? response.Body : -1));
        }

        internal static Echo Echo
        {
            get
            {
                // Created once around TalverixClient.Connectivity, then reused.
                if (_echo == null)
                {
                    _echo = new Echo(TalverixClient.Connectivity);
                }

                return _echo;
            }
        }
    }
}
