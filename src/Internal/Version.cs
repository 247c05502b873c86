/*
 * Exposes a version string made by concatenating the numeric version, the build type and the build
 * id, in that order.
 */
namespace Talverix.Core.Internal
{
    internal static class Version
    {
        internal static string VersionString
        {
            get { return currentVersion + buildType + buildId; }
        }

        internal static System.Version currentVersion = new System.Version(0, 5, 9);
        internal static readonly string buildType = "";
        internal static readonly string buildId = "";

    }
}
