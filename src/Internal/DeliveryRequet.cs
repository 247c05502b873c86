using System;

namespace Talverix.Core.Internal
{
    /// <summary>
    /// Acknowledges a pushed message that carries a deliveryId. Nothing waits for its reply.
    /// </summary>
    internal class DeliveryRequet : AbsRealtimeServiceRequest
    {
        internal DeliveryRequet(string deliveryId) : base("/app/delivery")
        {
            JsonData["deliveryId"] = deliveryId;
        }

        internal override Action CallbackAzNoArgumentAction(TalverixJNode responseJson)
        {
            return null;
        }
    }
}
