/*
 * Tests the start-up path of a Unity game. xUnit builds FirstScene once for the class, and adding
 * TalverixInitializeBehavior there runs its Awake, which initialises the client for the
 * Development destination with a settings file in persistentDataPath. The client objects are
 * captured right after, since the tests later add a second behaviour and call Init again.
 */
using System;
using System.IO;
using Talverix.Core.Internal;
using Talverix.Core.Public;
using Talverix.Unity;
using UnityEngine;
using Xunit;

namespace Talverix.Tests
{
    public class UnityStartTests : IClassFixture<UnityStartTests.FirstScene>
    {
        /// <summary>
        /// The first scene of a run: its TalverixInitializeBehavior wakes once for the whole class.
        /// </summary>
        public class FirstScene : IDisposable
        {
            internal readonly GameObject Talverix = new GameObject("Talverix");
            internal readonly string SettingsPath = Path.Combine(Application.persistentDataPath, "Talverix.setting");
            internal readonly IRestSharpNetwork Network;
            internal readonly IAutoConnectSocket Connectivity;
            internal readonly UnityDispatcher Dispatcher;

            public FirstScene()
            {
                // Removes a settings file left by an earlier run, so that Init starts from empty
                // SDK data.
                File.Delete(SettingsPath);
                TalverixConfig.ServerDestination = ServerDestinationType.Development;
                Talverix.AddComponent<TalverixInitializeBehavior>();
                Network = TalverixClient.RestNetwork;
                Connectivity = TalverixClient.Connectivity;
                Dispatcher = TalverixClient.Dispatcher;
            }

            public void Dispose()
            {
                // Stops only the socket started by Awake; a socket started later by a test is
                // stopped by that test.
                Connectivity.Stop();
            }
        }

        private readonly FirstScene scene;

        public UnityStartTests(FirstScene scene)
        {
            this.scene = scene;
        }

        [Fact]
        public void AwakeInitialisesTheClientOnceOnTheConfiguredDestination()
        {
            Assert.Equal("https://api.dev.talverix.example/", scene.Network.RestClient.BaseUrl.ToString());
            Assert.Equal("ws://ws.dev.talverix.example/connectivity/ws", ((RealtimeServiceSocket)scene.Connectivity).TalverixStompWS.Url);
            Assert.Same(scene.Talverix, scene.Dispatcher.gameObject);
            Assert.Equal("TalverixInitializeBahaviour", scene.Talverix.name);

            // The check compares with the network read here rather than scene.Network, so it holds
            // even if the other test's Init has already replaced it.
            var network = TalverixClient.RestNetwork;
            var copy = new GameObject("Talverix copy");
            copy.AddComponent<TalverixInitializeBehavior>();
            // A second behaviour leaves the client as it is and does not rename its own object.
            Assert.Same(network, TalverixClient.RestNetwork);
            Assert.Equal("Talverix copy", copy.name);
        }

        [Fact]
        public void PauseSavesTheSdkDataThatInitLoadsBackAndResumeWritesNothing()
        {
            TalverixUser.SaveLoginInfo("{\"accessToken\": \"access\", \"refreshToken\": \"refresh\"}");
            // A pause of false means resuming; the file's absence shows nothing was written.
            scene.Talverix.SendMessage("OnApplicationPause", false);
            Assert.False(File.Exists(scene.SettingsPath));

            scene.Talverix.SendMessage("OnApplicationPause", true);
            // A fresh Init on the same file reads back the SDK data saved by the pause. It starts
            // a new socket, which the next line stops.
            TalverixClient.Init(Harness.Keys(), scene.SettingsPath, "http://127.0.0.1:9/", "ws://127.0.0.1:9/");
            TalverixClient.Connectivity.Stop();
            Assert.Equal("refresh", TalverixUser.LoginInfo.RefreshToken);
        }
    }
}
