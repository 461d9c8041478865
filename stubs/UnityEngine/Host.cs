// Stand-in for the Unity player's main loop (Unity cannot be had here), plus UnityEngine's Time, Application,
// QualitySettings and Debug as the game calls them. Host is this stand-in's own API: the start and the tests
// drive frames, pauses and input through it.
using System;
using System.IO;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public static class Host
	{
		static float accumulator;

		/// <summary>
		/// One frame of realSeconds: time advances by realSeconds * timeScale; FixedUpdate and physics in 0.02 s steps
		/// of scaled time; then Starts, Update, coroutines, Invoke timers, tweens, end-of-frame coroutines, destroys.
		/// </summary>
		public static void Step(float realSeconds)
		{
			Engine.frameCount++;
			float dt = realSeconds * Time.timeScale;
			Time.time += dt;
			Time.frameDelta = dt;
			Engine.ProcessStarts();
			accumulator += dt;
			while (accumulator >= Time.fixedDeltaTime - 1e-6f)
			{
				accumulator -= Time.fixedDeltaTime;
				Time.inFixedStep = true;
				try
				{
					Engine.Tick("FixedUpdate");
					Physics.Simulate(Time.fixedDeltaTime);
				}
				finally { Time.inFixedStep = false; }
				Engine.ProcessStarts();
			}
			Engine.Tick("Update");
			Engine.RunCoroutines(false);
			Engine.RunTimers();
			DG.Tweening.DOTween.Tick(dt);
			Engine.RunCoroutines(true);
			Engine.RunDestroys();
		}

		/// <summary>Steps frames of 1/fps seconds until the given seconds have passed.</summary>
		public static void Run(float seconds, float fps = 60)
		{
			int frames = (int)Math.Ceiling(seconds * fps - 1e-4);
			for (int i = 0; i < frames; i++) Step(1f / fps);
		}

		/// <summary>The application goes to the background: OnApplicationFocus(false), OnApplicationPause(true), PlayerPrefs saved.</summary>
		public static void Pause()
		{
			Engine.Broadcast("OnApplicationFocus", false);
			Engine.Broadcast("OnApplicationPause", true);
			PlayerPrefs.Save();
		}

		/// <summary>The application comes back: OnApplicationPause(false), OnApplicationFocus(true).</summary>
		public static void Resume()
		{
			Engine.Broadcast("OnApplicationPause", false);
			Engine.Broadcast("OnApplicationFocus", true);
		}

		/// <summary>OnApplicationQuit, then PlayerPrefs saved.</summary>
		public static void Quit()
		{
			Engine.Broadcast("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		/// <summary>A touch going down on the object: its active IPointerDownHandler components are called.</summary>
		public static void PointerDown(GameObject go)
		{
			if (!go || !go.activeInHierarchy) return;
			foreach (var c in go.components.ToArray())
				if (c is IPointerDownHandler h && !c.destroyed && (!(c is Behaviour b) || b.enabled))
					h.OnPointerDown(new PointerEventData());
		}

		/// <summary>Makes the asset available to Resources.Load / LoadAll under the path (e.g. a prefab).</summary>
		public static void RegisterAsset(string path, Object asset) => Resources.registered[Resources.Normalize(path)] = asset;

		/// <summary>
		/// Disables every behaviour (OnDisable, as when a scene unloads), destroys every object at once and resets time, pending work, assets, PlayerPrefs in memory and
		/// the stand-in services, so that the next scene starts afresh.
		/// </summary>
		public static void Clear()
		{
			foreach (var mb in Engine.behaviours.ToArray()) Engine.Disable(mb);
			foreach (var go in GameObject.all)
			{
				go.destroyed = true;
				foreach (var c in go.components) c.destroyed = true;
			}
			GameObject.all.Clear();
			Engine.Clear();
			accumulator = 0;
			Time.time = 0; Time.frameDelta = 0; Time.timeScale = 1; Time.inFixedStep = false;
			Resources.Clear();
			PlayerPrefs.Clear();
			Physics.Reset();
			DG.Tweening.DOTween.Reset();
			Snow.Services.Ads.Video.Reset();
			Snow.Services.Ads.Interstitial.Reset();
			Snow.Services.Ads.Banner.Reset();
			Snow.Services.Analytics.Reset();
			Snow.Services.Leaderboards.Reset();
			Firebase.RemoteConfig.FirebaseRemoteConfig.Reset();
		}
	}

	public static class Time
	{
		internal static float frameDelta;
		internal static bool inFixedStep;

		/// <summary>Scaled seconds since the start.</summary>
		public static float time { get; internal set; }
		/// <summary>The frame's scaled length; inside FixedUpdate and physics, fixedDeltaTime.</summary>
		public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta;
		public static float fixedDeltaTime => 0.02f;
		public static float timeScale { get; set; } = 1f;
	}

	public enum RuntimePlatform { WindowsEditor, Android }

	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>Where PlayerPrefs and saves go; set by the host (default: a folder under the temp dir).</summary>
		public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "engine-stand-in", "data");
	}

	public static class QualitySettings
	{
		public static int antiAliasing { get; set; }
	}

	/// <summary>Writes to standard output.</summary>
	public static class Debug
	{
		public static void Log(object message) => Console.Out.WriteLine(message);
		public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.Out.WriteLine("Error: " + message);
	}
}
