/*
 * Wraps any object as a JSON node by handing it to TalverixJsonNetJNode.FromObject.
 */
namespace Talverix.Core.Internal
{
    internal static class JsonUtil
    {
        internal static TalverixJNode JNodeFromObject(object value)
        {
            return TalverixJsonNetJNode.FromObject(value);
        }
    }
}
