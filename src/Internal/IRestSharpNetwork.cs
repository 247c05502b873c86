/*
 * Contract for the REST layer: its RestClient, its JSON converter, and running a request that
 * returns the response, or, in the async form, returns nothing.
 */
using RestSharp;
using Talverix.Core.Public;

namespace Talverix.Core.Internal
{
    internal interface IRestSharpNetwork
    {
        IRestClient RestClient { get; }
        IJSON Json { get; }
        ITalverixResponse<T> ExecuteRestRequest<T>(ITalverixRequest<T> request);
        void ExecuteRestRequestAsync<T>(ITalverixRequest<T> request);
    }
}
