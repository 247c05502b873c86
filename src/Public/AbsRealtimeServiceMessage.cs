/*
 * Base for realtime service messages, keeping the JSON node each message was built from, stored as
 * given.
 */
using Talverix.Core.Internal;
using UnityEngine;

namespace Talverix.Core.Public
{
    public abstract class AbsRealtimeServiceMessage
    {
        internal TalverixJNode jsonNode;

        internal AbsRealtimeServiceMessage(TalverixJNode messageData)
        {
            this.jsonNode = messageData;
        }
    }
}
