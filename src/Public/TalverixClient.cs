/*
 * Keeps the SDK's shared state for a run in static fields and builds it in Init: the JSON
 * converter, the SDK data from the settings file, the REST network and the connectivity socket.
 * TalverixUser reads Keys, Json, SDKData and Connectivity, so Init must run before it.
 */
using System.IO;
using Talverix.Core.Internal;
using Talverix.Unity;

namespace Talverix.Core.Public
{
    /// <summary>
    /// The SDK's state for a run, set up once by Init from TalverixInitializeBehavior.Awake.
    /// </summary>
    public static class TalverixClient
    {
        public static bool DebugMode;
        public static LogLevel LogLevel;

        internal static UnityDispatcher Dispatcher;
        internal static KeysConfiguration Keys;
        internal static IJSON Json;
        internal static IRestSharpNetwork RestNetwork;
        internal static IAutoConnectSocket Connectivity;

        /// <summary>
        /// What the SDK keeps between runs in the settings file: TalverixUser's login info and
        /// current user.
        /// </summary>
        internal static TalverixJNode SDKData;
        private static string SettingsPath;

        /// <summary>
        /// Order matters: Json must exist before SDKData is parsed, SDKData before
        /// TalverixUser.LoginInfo reads it, and the access token must be set before Start so the
        /// first handshake carries it.
        /// </summary>
        public static void Init(KeysConfiguration keys, string settingsPath, string serverUrl, string connectivityUrl)
        {
            Keys = keys;
            SettingsPath = settingsPath;
            Json = new TalverixJsonNetJSON();
            // With no settings file the SDK data starts as an empty node.
            SDKData = File.Exists(settingsPath) ? Json.ParseJson(File.ReadAllText(settingsPath)) : new TalverixJsonNetJNode();
            RestNetwork = new RestSharpNetwork(Json, serverUrl);

            Connectivity = new TalverixConnectivity(connectivityUrl, keys.ConnectivityId, Json);
            var loginInfo = TalverixUser.LoginInfo;
            if (loginInfo != null)
                Connectivity.AccessToken = loginInfo.AccessToken;
            Connectivity.Start();

            Timber.Tag("Life cycle").Log(LogLevel.Debug, "Talverix {0} initialized on {1} and {2}", Version.VersionString, serverUrl, connectivityUrl);
        }

        /// <summary>
        /// Overwrites the settings file with all of the SDK data; Init must have set SettingsPath
        /// and SDKData first.
        /// </summary>
        public static void SaveSDKData()
        {
            File.WriteAllText(SettingsPath, SDKData.ToString());
            Timber.Tag("Life cycle").Log(LogLevel.Verbose, "SDK data saved to {0}", SettingsPath);
        }
    }
}
