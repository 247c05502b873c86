/*
 * Helpers on RestSharp parameters: one formats them as text, e.g. "username=a, password=b", the
 * other finds a request's Authorization header.
 */
using System.Collections.Generic;
using System.Linq;
using RestSharp;

namespace Talverix.Utilities
{
    internal static class RestSharpExtensions
    {
        internal static string ToListString(this IEnumerable<Parameter> parameters)
        {
            return string.Join(", ", parameters.Select(p => p.Name + "=" + p.Value));
        }

        internal static Parameter AccessTokenHeader(this IRestRequest request)
        {
            // List.Find gives null where no such header was added.
            return request.Parameters.Find(p => p.Type == ParameterType.HttpHeader && p.Name == "Authorization");
        }
    }
}
