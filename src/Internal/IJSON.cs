/*
 * Contract for turning JSON text into a tree node or into a typed object.
 */
namespace Talverix.Core.Internal
{
    internal interface IJSON
    {
        TalverixJNode ParseJson(string json);
        T FromJson<T>(string json);
    }
}
