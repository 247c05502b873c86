/*
 * Wrappers that tell whether a Type is a class or an interface, read from Type.IsClass and
 * Type.IsInterface.
 */
using System;

namespace Talverix.Utilities
{
    internal static class ReflectionHelpers
    {
        internal static bool IsClass(Type type)
        {
            return type.IsClass;
        }

        internal static bool IsInterface(Type type)
        {
            return type.IsInterface;
        }
    }
}
