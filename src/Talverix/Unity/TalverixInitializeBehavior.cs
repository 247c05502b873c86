/*
 * Unity component that initializes the SDK client once per process and saves its data when the app
 * pauses or quits. Awake uses a static flag so only the first instance does setup. It keeps its
 * GameObject across scene loads, copies debug and log settings, picks endpoints by destination,
 * then calls Init before attaching a dispatcher.
 */
using System.IO;
using Talverix.Core.Internal;
using Talverix.Core.Public;
using UnityEngine;

namespace Talverix.Unity
{
	public class TalverixInitializeBehavior : MonoBehaviour
	{
		/// <summary>
		/// Static, so it is shared by every instance; it is set before Init runs, so an exception
		/// during setup is not retried by later instances.
		/// </summary>
		private static bool IsInitialized;

		private TalverixInitializeBehavior()
		{
		}

		public virtual void OnApplicationPause(bool pauseStatus)
		{
			Timber.Tag("Life cycle").Log(LogLevel.Verbose, "on Application " + (pauseStatus ? "Paused" : "Resumed"));
			// Saves only when pausing, not on resume.
			if(pauseStatus)
			{
				TalverixClient.SaveSDKData();
			}
		}

		public virtual void OnApplicationQuit()
		{
			Timber.Tag("Life cycle").Log(LogLevel.Verbose, "on Application Quit");
			TalverixClient.SaveSDKData();
		}

		public virtual void Awake()
		{
			// Later instances return here, while the first instance keeps running.
			if(IsInitialized)
			{
				return;
			}

			IsInitialized = true;
			DontDestroyOnLoad(gameObject);

			TalverixClient.DebugMode = TalverixConfig.SdkDebugMode;
			TalverixClient.LogLevel = TalverixConfig.LogLevel;

			string serverUrl, connectivityUrl;
			// Any destination other than Release falls through to the dev endpoints.
			if(TalverixConfig.ServerDestination == ServerDestinationType.Release)
			{
				serverUrl = "https://api.talverix.example/";
				connectivityUrl = "wss://ws.talverix.example/connectivity/ws";
			}
			else
			{
				serverUrl = "https://api.dev.talverix.example/";
				connectivityUrl = "ws://ws.dev.talverix.example/connectivity/ws";
			}

			TalverixClient.Init(new KeysConfiguration.Builder().SetAuthKeys(TalverixConfig.TalverixAuthId, TalverixConfig.TalverixAuthClientKey)
				.SetCloudcodeKey(TalverixConfig.TalverixCloudcodeId).SetGameKey(TalverixConfig.TalverixGameId)
				.SetConnectivityKey(TalverixConfig.TalverixConnectivityId)
				.SetObjectStorageKey(TalverixConfig.TalverixObjectStorageId).SetFileStorageKey(TalverixConfig.TalverixFileStorageId).Build(),
				Path.Combine(Application.persistentDataPath, "Talverix.setting"), serverUrl, connectivityUrl);

			// Attached to the object kept by DontDestroyOnLoad, so it survives scene changes.
			TalverixClient.Dispatcher = gameObject.AddComponent<UnityDispatcher>();
			gameObject.name = "TalverixInitializeBahaviour";
		}
	}
}
