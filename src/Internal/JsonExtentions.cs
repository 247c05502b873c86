/*
 * Adds a JToken check that treats null, JSON null, empty arrays, empty objects and empty strings
 * as empty.
 */
using System;
using Newtonsoft.Json.Linq;

namespace Talverix.Core.Internal
{
    internal static class JsonExtentions
    {
        internal static bool IsNullOrEmpty(this JToken token)
        {
            // Numbers, booleans and whitespace-only strings such as " " count as non-empty.
            return (token == null) ||
                   (token.Type == JTokenType.Array && !token.HasValues) ||
                   (token.Type == JTokenType.Object && !token.HasValues) ||
                   (token.Type == JTokenType.String && token.ToString() == String.Empty) ||
                   (token.Type == JTokenType.Null);
        }
    }
}
