/*
 * Models a player and builds the POST requests for the login resource, one from a username and
 * password and one from the stored refresh token. Login info and current user live under fixed
 * keys of TalverixClient.SDKData, and TalverixClient.Init must have run before any of this is
 * used.
 */
using RestSharp;
using Talverix.Core.Internal;

namespace Talverix.Core.Public
{
    /// <summary>
    /// A player of the game. The current user and the login info are kept in the SDK data, so they
    /// outlast the run.
    /// </summary>
    public class TalverixUser
    {
        private const string LoginResource = "login";

        public string Username { get; set; }
        public string Password { get; set; }
        public bool Guest { get; set; }

        internal class LoginResponse
        {
            public string AccessToken { get; set; }
            public string RefreshToken { get; set; }
        }

        internal static TalverixUser CurrentUser
        {
            get { return Stored<TalverixUser>("currentUser"); }
        }

        internal static LoginResponse LoginInfo
        {
            get { return Stored<LoginResponse>("loginInfo"); }
        }

        /// <summary>
        /// A missing key yields default(T), null for these classes; otherwise the stored node is
        /// deserialized on each read.
        /// </summary>
        private static T Stored<T>(string key)
        {
            var node = TalverixClient.SDKData[key];
            return node == null ? default(T) : (T)node.Deserilize(typeof(T));
        }

        internal static ITalverixRequest<LoginResponse> LoginRequest(string username, string password)
        {
            var request = AuthenticationRequest();
            request.AddParameter("username", username);
            request.AddParameter("password", password);
            return request;
        }

        /// <summary>
        /// Needs stored login info: with none, LoginInfo is null and reading RefreshToken throws a
        /// NullReferenceException.
        /// </summary>
        internal static ITalverixRequest<LoginResponse> NewAccessTokenRequest()
        {
            var request = AuthenticationRequest();
            request.AddParameter("refreshToken", LoginInfo.RefreshToken);
            return request;
        }

        /// <summary>
        /// Both login forms share this POST to the login resource, carrying the auth id and client
        /// key headers from TalverixClient.Keys.
        /// </summary>
        private static RestSharpRequest<LoginResponse> AuthenticationRequest()
        {
            var request = new RestSharpRequest<LoginResponse>(LoginResource, Method.POST);
            request.AddHeader("X-Talverix-Authentication-Id", TalverixClient.Keys.AuthId);
            request.AddHeader("X-Talverix-Authentication-Key", TalverixClient.Keys.AuthClientKey);
            return request;
        }

        /// <summary>
        /// Keeps the login response in the SDK data and hands its access token to the
        /// connectivity socket.
        /// </summary>
        internal static void SaveLoginInfo(string json)
        {
            // Stored before LoginInfo is read back on the next line, so the token passed on is the
            // one just received; the socket uses it at its next handshake.
            TalverixClient.SDKData["loginInfo"] = TalverixClient.Json.ParseJson(json);
            TalverixClient.Connectivity.AccessToken = LoginInfo.AccessToken;
        }

        /// <summary>
        /// Replaces the whole SDK data, so login info and current user both go, and writes the
        /// empty data to the settings file at once.
        /// </summary>
        internal static void ClearTalverixStoredData()
        {
            TalverixClient.SDKData = new TalverixJsonNetJNode();
            TalverixClient.SaveSDKData();
        }
    }
}
