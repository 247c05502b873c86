/*
 * Builds a request for /app/ActivateChallenge whose JSON payload carries the challenge id, with
 * the callback handed to the base.
 */
using System;
using Talverix.Core.Public;

namespace Talverix.Core.Internal
{
    internal class ActivateChallengeRequest : RealtimeServiceRequest
    {
        internal ActivateChallengeRequest(string challengeId, Action<ITalverixResponse> callback) : base("/app/ActivateChallenge", callback)
        {
            JsonData["challengeId"] = challengeId;
        }
    }
}
