/*
 * Base for realtime service responses, keeping the JSON node passed to its constructor as given.
 */
using Talverix.Core.Internal;
using UnityEngine;

namespace Talverix.Core.Public
{
    public abstract class AbsRealtimeServiceResponse
    {
        internal TalverixJNode jsonNode;

        internal AbsRealtimeServiceResponse(TalverixJNode jsonData)
        {
            this.jsonNode = jsonData;
        }
    }
}
