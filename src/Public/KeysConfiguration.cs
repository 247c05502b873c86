/*
 * Collects the game's id for each backend service, plus the auth client key, through a Builder
 * whose setters return the builder so calls chain. The SDK reads the internal fields:
 * TalverixClient.Init takes ConnectivityId for the socket, and TalverixUser puts AuthId and
 * AuthClientKey on login requests.
 */
namespace Talverix.Core.Public
{
    /// <summary>
    /// The game's keys for each backend service, made with its Builder.
    /// </summary>
    public class KeysConfiguration
    {
        internal string AuthId;
        internal string AuthClientKey;
        internal string CloudcodeId;
        internal string GameId;
        internal string ConnectivityId;
        internal string ObjectStorageId;
        internal string FileStorageId;

        /// <summary>
        /// Private, so Builder is the only way to get an instance.
        /// </summary>
        private KeysConfiguration()
        {
        }

        public class Builder
        {
            /// <summary>
            /// Builder fills this one instance in place and Build hands it out, so a setter called
            /// after Build changes the configuration already returned.
            /// </summary>
            private readonly KeysConfiguration keys = new KeysConfiguration();

            public Builder SetAuthKeys(string authId, string authClientKey)
            {
                keys.AuthId = authId;
                keys.AuthClientKey = authClientKey;
                return this;
            }

            public Builder SetCloudcodeKey(string cloudcodeId)
            {
                keys.CloudcodeId = cloudcodeId;
                return this;
            }

            public Builder SetGameKey(string gameId)
            {
                keys.GameId = gameId;
                return this;
            }

            public Builder SetConnectivityKey(string connectivityId)
            {
                keys.ConnectivityId = connectivityId;
                return this;
            }

            public Builder SetObjectStorageKey(string objectStorageId)
            {
                keys.ObjectStorageId = objectStorageId;
                return this;
            }

            public Builder SetFileStorageKey(string fileStorageId)
            {
                keys.FileStorageId = fileStorageId;
                return this;
            }

            public KeysConfiguration Build()
            {
                return keys;
            }
        }
    }
}
