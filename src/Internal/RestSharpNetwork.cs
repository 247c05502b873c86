/*
 * Sends typed requests through a RestSharp client, either blocking or with a callback, and turns
 * each raw response into a TalverixResponse. Both paths cast the request to RestSharpRequest<T>,
 * log it, execute it and pass the result through RawResponseToTalverixResponse. There a 401 may
 * refresh the token and replay the request before the result is mapped to success or failure.
 * Success bodies come from the injected IJSON, and failure messages come from the JSON error body.
 */
using System;
using System.Net;
using RestSharp;
using Talverix.Core.Public;
using Talverix.Utilities;

namespace Talverix.Core.Internal {
    internal class RestSharpNetwork : IRestSharpNetwork {

        const string TAG = "REST networking";

        /// <summary>
        /// Timeout and ReadWriteTimeout are in milliseconds, so the client allows 10 seconds
        /// overall and 20 seconds for reading or writing.
        /// </summary>
        internal RestSharpNetwork(IJSON JsonIMPL, string serverAddress = "https://api.game-backend.example/") {
            RestClient = new RestClient(serverAddress) {Timeout = 10000, ReadWriteTimeout = 20000};
            Json = JsonIMPL;
        }

        #region Implementation of IRestSharpNetwork
        public IRestClient RestClient { get; internal set; }
        public IJSON Json { get; internal set; }
        #endregion

        public ITalverixResponse<T> ExecuteRestRequest<T>(ITalverixRequest<T> request) {
            // The async method also accepts types ReflectionHelpers reports as interfaces; this
            // one does not.
            if (!ReflectionHelpers.IsClass(typeof (T))) throw new NotSupportedException("currently value types are not supported :(");

            // The request's runtime type must be RestSharpRequest<T>, or this cast throws
            // InvalidCastException.
            IRestRequest restSharpReq = (RestSharpRequest<T>) request;
            TalverixClient.Dispatcher.Dispatch(()=>Timber.Tag(TAG).Log(LogLevel.Debug, "Request Url: {0}, parameters: {1}", restSharpReq.Resource, restSharpReq.Parameters.ToListString()));
            var restResponse = RestClient.Execute(restSharpReq);
            return RawResponseToTalverixResponse<T>(restResponse);
        }

        public void ExecuteRestRequestAsync<T>(ITalverixRequest<T> request) {
            if (!(ReflectionHelpers.IsClass(typeof(T)) || ReflectionHelpers.IsInterface(typeof(T)))) throw new NotSupportedException("currently value types are not supported :(");

            IRestRequest restSharpReq = (RestSharpRequest<T>)request;
            Timber.Tag(TAG).Log(LogLevel.Debug, "Request Url: {0}, parameters: {1}", restSharpReq.Resource, restSharpReq.Parameters.ToListString());
            // The conversion, including any blocking token-refresh retry and any exception it
            // throws, runs inside RestSharp's completion callback. Only the user callback goes
            // through the dispatcher, and a null callback drops the result.
            RestClient.ExecuteAsync(restSharpReq,
                                    response => {
                                        var result = RawResponseToTalverixResponse<T>(response);
                                        if (request.Callback != null) { TalverixClient.Dispatcher.Dispatch(() => request.Callback(result)); }
                                    });

        }

        internal ITalverixResponse<T> RawResponseToTalverixResponse<T>(IRestResponse response) {
            Timber.Tag(TAG).Log(LogLevel.Debug, response.ErrorException, "Receiving response for {0}, status: {1}, code: '{2}', content:\n {3}",
                    response.ResponseUri != null
                        ? response.ResponseUri.ToString()
                        : (response.Request!=null? response.Request.Resource:"Connection Error"),
                    response.ResponseStatus.ToString(),
                    response.StatusCode, response.Content);

            // A 401 gets one refresh-and-retry, and only for a non-login request that carried a
            // non-empty token. The retried response, or the refresh call's own failure, replaces the
            // original. This may throw InvalidOperationException when the refresh token itself is
            // rejected.
            if (response.StatusCode == HttpStatusCode.Unauthorized && NewTokenNeeded(response.Request))
                response = RetryWithNewToken(response.Request);

            // IsSuccessful is checked after the possible retry, so the replayed response, not the
            // original 401, decides the outcome.
            if (!response.IsSuccessful)
                return FailedResponseToTalverixResponse<T>(response);

            return SuccessfulResponseToTalverixResponse<T>(response);
        }

        /// <summary>
        /// For example, a resource containing "login" never retries, and neither does a request
        /// whose access-token header is absent, null or empty.
        /// </summary>
        bool NewTokenNeeded(IRestRequest req) {
            return !IsRequestOfLogin(req) && !RequestHadNotToken(req);
        }

        bool RequestHadNotToken(IRestRequest req) {
            var accessTokenHeader = req.AccessTokenHeader();
            return accessTokenHeader == null || accessTokenHeader.Value == null || accessTokenHeader.Value.ToString().Equals(string.Empty);
        }

        static bool IsRequestOfLogin(IRestRequest req) {
            return req.Resource.Contains("login");
        }

        /// <summary>
        /// Refreshes the access token, then replays req with a new Bearer header and returns the
        /// replay. A refresh failure other than 401 is returned without replaying. A 401 from the
        /// refresh goes to HandleExpiredRefreshToken instead.
        /// </summary>
        internal IRestResponse RetryWithNewToken(IRestRequest req) {
            IRestResponse refreshResponse = RestClient.Execute((RestSharpRequest<TalverixUser.LoginResponse>) TalverixUser.NewAccessTokenRequest());
            if (!refreshResponse.IsSuccessful) {
                if (refreshResponse.StatusCode == HttpStatusCode.Unauthorized) {
                    refreshResponse = HandleExpiredRefreshToken(TalverixUser.CurrentUser);
                    // This branch takes the token from LoginInfo after the guest login's response
                    // was saved, rather than parsing that response as the success branch does.
                    req.AccessTokenHeader().Value = "Bearer " + TalverixUser.LoginInfo.AccessToken;
                } else {
                    Timber.Tag(TAG).Log(LogLevel.Error, refreshResponse.ErrorException, "new token failed. code: '{0}', content:\n {1}", refreshResponse.StatusCode, refreshResponse.Content);
                    return refreshResponse;
                }
            } else {
                Timber.Tag(TAG).Log(LogLevel.Debug, "new token received");
                var loginResponse = Json.FromJson<TalverixUser.LoginResponse>(refreshResponse.Content);
                // The refresh body is parsed for the header and also stored through SaveLoginInfo.
                TalverixUser.SaveLoginInfo(refreshResponse.Content);
                req.AccessTokenHeader().Value = "Bearer " + loginResponse.AccessToken;
            }
            return RestClient.Execute(req);
        }

        /// <summary>
        /// Logs a guest in again with the stored username and password, then saves and returns a
        /// successful login. A failed guest login throws InvalidOperationException. A non-guest
        /// user has stored data cleared and then throws the same exception.
        /// </summary>
        internal IRestResponse HandleExpiredRefreshToken(TalverixUser currentUser) {
            if (currentUser.Guest) {
                var request = (RestSharpRequest<TalverixUser.LoginResponse>) TalverixUser.LoginRequest(currentUser.Username, currentUser.Password);
                var refreshResponse = RestClient.Execute(request);
                if (refreshResponse.IsSuccessful) {
                    Timber.Tag(TAG).Log(LogLevel.Debug, "new refresh token for guest user by logging-in with user pass");
                    TalverixUser.SaveLoginInfo(refreshResponse.Content);
                    return refreshResponse;
                } 
                Timber.Tag(TAG).Log(LogLevel.Error, "forcing new login for guest user in ugly way!");
                throw new InvalidOperationException("Logout the user and force him/her to login again");
            }
            
            TalverixUser.ClearTalverixStoredData();
            Timber.Tag(TAG).Log(LogLevel.Error, "forcing new login for normal user in ugly way!");
            throw new InvalidOperationException("Logout the user and force him/her to login again");
        }

        internal ITalverixResponse<T> SuccessfulResponseToTalverixResponse<T>(IRestResponse response) {
            // T of object gives a default body without parsing, and string gives the raw content.
            // Any other T is deserialized from JSON, so content "ok" with T=string yields body
            // "ok".
            T body = typeof (T) == typeof (object) ? default(T) : (typeof (T) == typeof (string)) ? (T) (object) response.Content : Json.FromJson<T>(response.Content);
            return TalverixResponse<T>.Success((int)response.StatusCode, body);
        }

        internal ITalverixResponse<T> FailedResponseToTalverixResponse<T>(IRestResponse response) {
            string bodyMessage = ParseErrorBody(response);
            // The parsed error text is used first; the transport's ErrorMessage is used only when
            // parsing found none.
            return TalverixResponse<T>.Error(TalverixStatusCodeOf(response), bodyMessage ?? response.ErrorMessage);
        }

        /// <summary>
        /// Returns error_description when present, otherwise message when the body has exception or
        /// name. Content that cannot be read is logged through the dispatcher and yields null.
        /// </summary>
        string ParseErrorBody(IRestResponse response) {
            string errorDescription = null;
            try {
                TalverixJNode jroot = Json.ParseJson(response.Content);
                if (jroot["error_description"] != null) errorDescription = jroot["error_description"].AsString;
                else if (jroot["exception"] != null || jroot["name"] != null) errorDescription = jroot["message"].AsString;
            } catch (Exception) { TalverixClient.Dispatcher.Dispatch(() => Timber.Tag(TAG).Log(LogLevel.Exception, "couldn't read error response: " + response.Content)); }
            return errorDescription;
        }

        int TalverixStatusCodeOf(IRestResponse response) {
            // With status code 0, a TimedOut status or an Error whose message contains "timed out"
            // in any letter case maps to RequestTimeout.
            if ((int)response.StatusCode == 0) {
                if (response.ResponseStatus == ResponseStatus.TimedOut ||
                    response.ResponseStatus == ResponseStatus.Error && response.ErrorMessage != null && response.ErrorMessage.ToLower().Contains("timed out"))
                    return (int)ClientErrorStatusCode.RequestTimeout;
            }
            // Other zero-status failures stay 0, and real HTTP codes pass through unchanged.
            return (int)response.StatusCode;
        }
    }}
