using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Talverix.Core.Public;
using Talverix.Unity;
using UnityEngine;
using Xunit;

// The SDK keeps its state in statics, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Talverix.Tests
{
    internal static class Harness
    {
        internal static string SettingsPath;

        internal static KeysConfiguration Keys()
        {
            return new KeysConfiguration.Builder().SetAuthKeys("auth-id", "auth-key").SetConnectivityKey("connectivity-id").Build();
        }

        /// <summary>
        /// Starts the server stand-in on a free loopback port, with users given as
        /// "username:password", and initialises the client on it with a new settings file.
        /// </summary>
        internal static WebApplication InitWithServer(params string[] users)
        {
            var server = TalverixServer.Program.Start("http://127.0.0.1:0", users);
            var url = server.Urls.First();
            SettingsPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".setting");
            TalverixClient.Dispatcher = new GameObject("Talverix").AddComponent<UnityDispatcher>();
            TalverixClient.Init(Keys(), SettingsPath, url + "/", "ws" + url.Substring(4) + "/connectivity/ws");
            return server;
        }

        /// <summary>
        /// Stops the socket and the server at once, without waiting for the socket's connection.
        /// </summary>
        internal static void StopServer(WebApplication server)
        {
            TalverixClient.Connectivity.Stop();
            server.StopAsync(new CancellationToken(true)).Wait();
        }

        /// <summary>
        /// Plays Unity's frames until done, for five seconds at most.
        /// </summary>
        internal static void RunFrames(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            do
            {
                TalverixClient.Dispatcher.gameObject.SendMessage("Update");
                Thread.Sleep(10);
            } while (!done() && watch.ElapsedMilliseconds < 5000);
        }
    }
}
