using System;
using Talverix.Core.Internal;

namespace Talverix.Core.Public
{
    public abstract class AbsRealtimeServiceMessageHandler
    {
        /// <summary>
        /// The listener for a pushed message of this type, bound to the message, or null where
        /// there is none.
        /// </summary>
        internal abstract Action AppropriateListenerAsParameterlessAction(string typeString, TalverixJNode jsonNode);
    }
}
