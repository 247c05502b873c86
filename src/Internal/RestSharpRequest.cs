using System;
using RestSharp;
using Talverix.Core.Public;

namespace Talverix.Core.Internal
{
    /// <summary>
    /// A RestSharp request that carries the callback for its response.
    /// </summary>
    internal class RestSharpRequest<T> : RestRequest, ITalverixRequest<T>
    {
        public Action<ITalverixResponse<T>> Callback { get; set; }

        internal RestSharpRequest(string resource, Method method) : base(resource, method)
        {
        }
    }
}
