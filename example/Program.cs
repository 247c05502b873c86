// Plays Unity's part for a game through the UnityEngine stand-in: the first scene loads
// TalverixInitializeBehavior (and a copy of it), the game measures round trips while frames run,
// then the player pauses, resumes and quits.
using System;
using System.IO;
using System.Threading;
using Talverix.Core.Public;
using Talverix.Unity;
using UnityEngine;

static class Program
{
    static void Main()
    {
        TalverixConfig.ServerDestination = ServerDestinationType.Development;
        TalverixConfig.SdkDebugMode = true;
        TalverixConfig.LogLevel = LogLevel.Verbose;
        TalverixConfig.TalverixAuthId = "example-auth-id";
        TalverixConfig.TalverixAuthClientKey = "example-auth-key";
        TalverixConfig.TalverixCloudcodeId = "example-cloudcode-id";
        TalverixConfig.TalverixGameId = "example-game-id";
        TalverixConfig.TalverixConnectivityId = "example-connectivity-id";
        TalverixConfig.TalverixObjectStorageId = "example-object-storage-id";
        TalverixConfig.TalverixFileStorageId = "example-file-storage-id";

        var objects = new[] { new GameObject("Talverix"), new GameObject("Talverix copy") };
        foreach (var gameObject in objects)
            gameObject.AddComponent<TalverixInitializeBehavior>();

        try
        {
            TalverixConnectivityMonitor.RTD(time => Console.WriteLine("unexpected round trip: " + time));
        }
        catch (InvalidOperationException e)
        {
            Console.WriteLine("RTD right after Awake: " + e.Message);
        }

        // Unity's frames, for ten seconds at most; the game calls RTD with each body once the
        // socket is connected.
        var bodies = new[] { "ping", "a longer ping body" };
        int sent = 0, answered = 0;
        for (var frame = 0; frame < 500 && answered < bodies.Length; frame++)
        {
            try
            {
                if (sent < bodies.Length)
                {
                    var body = bodies[sent];
                    TalverixConnectivityMonitor.RTD(time => { answered++; Console.WriteLine("RTD of \"" + body + "\": " + time + " ms"); }, body);
                    sent++;
                }
            }
            catch (InvalidOperationException)
            {
                // Not connected yet.
            }

            foreach (var gameObject in objects)
                gameObject.SendMessage("Update");
            Thread.Sleep(20);
        }

        foreach (var gameObject in objects)
        {
            gameObject.SendMessage("OnApplicationPause", true);
            gameObject.SendMessage("OnApplicationPause", false);
            gameObject.SendMessage("OnApplicationQuit");
        }

        Console.WriteLine("objects: " + objects[0].name + ", " + objects[1].name);
        var settings = Path.Combine(Application.persistentDataPath, "Talverix.setting");
        Console.WriteLine("settings file " + settings + ": " + File.ReadAllText(settings));
    }
}
