/*
 * Implements IJSON over TalverixJsonNetJNode: parsing wraps the text in a node, and FromJson
 * deserializes that node to T.
 */
namespace Talverix.Core.Internal
{
    internal class TalverixJsonNetJSON : IJSON
    {
        public TalverixJNode ParseJson(string json)
        {
            return new TalverixJsonNetJNode(json);
        }

        public T FromJson<T>(string json)
        {
            return (T)ParseJson(json).Deserilize(typeof(T));
        }
    }
}
