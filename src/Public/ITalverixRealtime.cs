/*
 * A public interface that declares no members.
 */
namespace Talverix.Core.Public
{
    public interface ITalverixRealtime
    {
    }
}
