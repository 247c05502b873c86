/*
 * Base for realtime requests, holding a destination and a JSON payload node created at
 * construction; subclasses turn a response node into a parameterless action.
 */
using System;
using Talverix.Core.Public;

namespace Talverix.Core.Internal {

    internal abstract class AbsRealtimeServiceRequest {

        internal TalverixJNode JsonData { get; private set; }
        internal string Destination { get; set; }

        internal abstract Action CallbackAzNoArgumentAction(TalverixJNode responseJson);


        internal AbsRealtimeServiceRequest(string destination) {
            Destination = destination;
            JsonData = new TalverixJsonNetJNode();
        }

    }

}
