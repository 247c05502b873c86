/*
 * Holds what the game sets before startup: debug mode, log level, which of the two server
 * destinations to use, and the id or key for each backend service.
 */
namespace Talverix.Core.Public
{
    public enum ServerDestinationType
    {
        Release,
        Development
    }

    /// <summary>
    /// The game's settings, set by the game before TalverixInitializeBehavior.Awake reads them.
    /// </summary>
    public static class TalverixConfig
    {
        public static bool SdkDebugMode;
        public static LogLevel LogLevel;
        public static ServerDestinationType ServerDestination;
        public static string TalverixAuthId;
        public static string TalverixAuthClientKey;
        public static string TalverixCloudcodeId;
        public static string TalverixGameId;
        public static string TalverixConnectivityId;
        public static string TalverixObjectStorageId;
        public static string TalverixFileStorageId;
    }
}
