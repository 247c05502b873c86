/*
 * Echo request to /app/echo that carries the body text; its response body is the stopwatch's
 * elapsed milliseconds, and responseJson is never read.
 */
using System;
using System.Diagnostics;
using Talverix.Core.Internal;

namespace Talverix.Core.Public
{
    internal class EchoRequest : RealtimeServiceRequest<int>
    {
        private readonly Stopwatch Watch;

        internal EchoRequest(Stopwatch watch, string body, Action<ITalverixResponse<int>> callback) : base("/app/echo", callback)
        {
            Watch = watch;
            JsonData["body"] = body;
        }

        internal override int InstantiateBody(TalverixJNode responseJson)
        {
            // Stopping here ends the timing when the reply is turned into a body.
            Watch.Stop();
            return (int)Watch.ElapsedMilliseconds;
        }
    }
}
