/*
 * An internal interface that declares no members.
 */
namespace Talverix.Core.Internal
{
    internal interface ILongRunningSocket
    {
    }
}
