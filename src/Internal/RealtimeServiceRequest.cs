/*
 * Typed realtime request that keeps a caller callback and turns a response node into an action
 * reporting either an error or a success whose body a subclass builds.
 */
using System;
using Talverix.Core.Public;

namespace Talverix.Core.Internal {
    internal abstract class RealtimeServiceRequest<T> : AbsRealtimeServiceRequest, ITalverixRequest<T> {

        internal abstract T InstantiateBody(TalverixJNode responseJson);
        public Action<ITalverixResponse<T>> Callback { get; set; }

        internal RealtimeServiceRequest(string destination, Action<ITalverixResponse<T>> callback)
            : base(destination) {
            Callback = callback;
        }


        internal override Action CallbackAzNoArgumentAction(TalverixJNode responseJson) {
            if (Callback == null) return null;
            // A _type containing "Exception" becomes an error built from exception.code and
            // exception.message; any other response becomes a success with status 200.
            if (responseJson["_type"].AsString.Contains("Exception")) {
                return () => Callback(TalverixResponse<T>.Error(responseJson["exception"]["code"].AsInt, responseJson["exception"]["message"].AsString));
            } else {
                // InstantiateBody runs only when the returned action is invoked, not when it is
                // built.
                return () => Callback(TalverixResponse<T>.Success(200, InstantiateBody(responseJson)));
            }
        }
    }

}
