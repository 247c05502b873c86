/*
 * Lets a caller invoke an optional one-argument callback without checking it for null first.
 */
using System;

namespace Talverix.Core.Internal
{
    internal static class ActionExtensions
    {
        internal static void CallIfNotNull<T>(this Action<T> action, T value)
        {
            if (action != null)
                action(value);
        }
    }
}
