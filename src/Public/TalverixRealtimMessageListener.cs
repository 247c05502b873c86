using System;
using Talverix.Core.Internal;

namespace Talverix.Core.Public
{
    /// <summary>
    /// Realtime's handler of pushed messages. No pushed message type has a listener yet.
    /// </summary>
    public class TalverixRealtimMessageListener : AbsRealtimeServiceMessageHandler
    {
        internal override Action AppropriateListenerAsParameterlessAction(string typeString, TalverixJNode jsonNode)
        {
            return null;
        }
    }
}
