using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using RestSharp;
using Talverix.Core.Internal;
using Talverix.Core.Public;
using Xunit;

namespace Talverix.Tests
{
    public class RestTests : IDisposable
    {
        /// <summary>
        /// Login info whose refresh token the tests expect the server to turn down, so a 401 goes
        /// on to the refusal path.
        /// </summary>
        private const string StaleLoginInfo = "{\"accessToken\": \"stale\", \"refreshToken\": \"refused\"}";

        private readonly WebApplication server = Harness.InitWithServer("guest:guest-password", "alice:alice-password");
        /// <summary>
        /// Read once per test, after InitWithServer in the field above has set the client up; field
        /// initializers run in order.
        /// </summary>
        private readonly IRestSharpNetwork network = TalverixClient.RestNetwork;

        public void Dispose()
        {
            Harness.StopServer(server);
        }

        private IRestResponse Execute(ITalverixRequest<TalverixUser.LoginResponse> request)
        {
            // The cast needs the request built by TalverixUser to be a RestSharpRequest. Sending
            // through RestClient directly skips the SDK's response handling, so nothing is saved
            // unless the test saves it.
            return network.RestClient.Execute((RestSharpRequest<TalverixUser.LoginResponse>)request);
        }

        private ITalverixResponse<string> GetProfile(string accessToken)
        {
            var request = new RestSharpRequest<string>("profile", Method.GET);
            // With no token, no Authorization header is sent, and the server answers that with
            // 401.
            if (accessToken != null)
                request.AddHeader("Authorization", "Bearer " + accessToken);
            return network.ExecuteRestRequest(request);
        }

        private static void StoreUser(string username, string password, bool guest)
        {
            TalverixUser.SaveLoginInfo(StaleLoginInfo);
            // Guest decides the outcome when the refresh token is refused: a guest is logged in
            // again with these credentials, anyone else is logged out.
            TalverixClient.SDKData["currentUser"] = JsonUtil.JNodeFromObject(new TalverixUser { Username = username, Password = password, Guest = guest });
        }

        [Fact]
        public void StaleAccessTokenIsRefreshedAndTheRequestSentAgain()
        {
            TalverixUser.SaveLoginInfo(Execute(TalverixUser.LoginRequest("alice", "alice-password")).Content);
            var stale = TalverixUser.LoginInfo.AccessToken;
            // The server moves on to a newer access token, which the client has not seen.
            Execute(TalverixUser.NewAccessTokenRequest());

            // The stale token draws a 401; the network refreshes the token and sends the request
            // again, so the call succeeds and the stored access token changes.
            var response = GetProfile(stale);
            Assert.True(response.Successful);
            Assert.NotEqual(stale, TalverixUser.LoginInfo.AccessToken);
        }

        [Fact]
        public void RefusedRefreshTokenLogsAGuestInAgainAndANormalUserOut()
        {
            StoreUser("guest", "guest-password", true);
            Assert.True(GetProfile("stale").Successful);
            Assert.NotEqual("refused", TalverixUser.LoginInfo.RefreshToken);

            StoreUser("alice", "alice-password", false);
            // For a normal user the call throws, and the login state is cleared down to an empty
            // JSON object in the settings file.
            Assert.Throws<InvalidOperationException>(() => GetProfile("stale"));
            Assert.Null(TalverixUser.CurrentUser);
            Assert.Null(TalverixUser.LoginInfo);
            Assert.Equal("{}", File.ReadAllText(Harness.SettingsPath));
        }

        [Fact]
        public void ErrorsCarryTheirDescriptionAndATimeoutBecomes408()
        {
            var refused = GetProfile(null);
            Assert.Equal(401, refused.Code);
            Assert.Equal("The access token is not current.", refused.Message);

            // Connections to this listener are taken but never answered.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            // A second network aimed at the silent port, whose 300 ms timeout ends each request
            // there.
            var silentNetwork = new RestSharpNetwork(TalverixClient.Json, "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/");
            silentNetwork.RestClient.Timeout = 300;
            var timedOut = silentNetwork.ExecuteRestRequest(new RestSharpRequest<string>("profile", Method.GET));
            Assert.Equal(408, timedOut.Code);

            // A 401 whose token refresh times out ends as that timeout.
            StoreUser("alice", "alice-password", false);
            var staleRequest = new RestSharpRequest<string>("profile", Method.GET);
            staleRequest.AddHeader("Authorization", "Bearer stale");
            // This response is built by hand, so silentNetwork starts its refresh against the
            // silent listener; the listener is stopped only afterwards, while it must still take
            // the connection.
            var refreshTimedOut = silentNetwork.RawResponseToTalverixResponse<string>(new RestResponse { StatusCode = HttpStatusCode.Unauthorized, Request = staleRequest });
            silent.Stop();
            Assert.Equal(408, refreshTimedOut.Code);
        }
    }
}
