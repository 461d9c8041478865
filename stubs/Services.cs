// Stand-ins for the ad, analytics and leaderboard services (SDKs and servers that cannot be had here), written
// from the callers. Each call is written to the log through Debug.Log and kept in a public record for tests;
// UnityEngine.Host.Clear calls Reset, which drops listeners and records and restores the defaults.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Snow.Services.Ads
{
	public static class Video
	{
		public static bool Available = true;
		public static List<string> Shown = new List<string>();
		public static event Action OnOpen;
		public static event Action<string> OnReward;
		public static event Action OnClose;

		// Opens, rewards and closes at once; does nothing but log while not Available.
		public static void Show(string placement)
		{
			if (!Available) { Debug.Log("Video: not available " + placement); return; }
			Debug.Log("Video: show " + placement);
			Shown.Add(placement);
			if (OnOpen != null) OnOpen();
			if (OnReward != null) OnReward(placement);
			if (OnClose != null) OnClose();
		}

		internal static void Reset() { Available = true; Shown.Clear(); OnOpen = null; OnReward = null; OnClose = null; }
	}

	public static class Interstitial
	{
		public static List<string> Shown = new List<string>();
		public static event Action OnOpen;
		public static event Action OnClose;

		public static void Show(string placement)
		{
			Debug.Log("Interstitial: show " + placement);
			Shown.Add(placement);
			if (OnOpen != null) OnOpen();
			if (OnClose != null) OnClose();
		}

		internal static void Reset() { Shown.Clear(); OnOpen = null; OnClose = null; }
	}

	public static class Banner
	{
		public static bool Showing;

		public static void Show() { Debug.Log("Banner: show"); Showing = true; }
		public static void Hide() { Debug.Log("Banner: hide"); Showing = false; }

		internal static void Reset() { Showing = false; }
	}
}

namespace Snow.Services
{
	public static class Analytics
	{
		public class Event
		{
			public string Name;
			public Dictionary<string, object> Parameters;
		}

		public static List<Event> Events = new List<Event>();

		public static void Log(string name) { Log(name, new Dictionary<string, object>()); }

		public static void Log(string name, string parameter, object value)
		{
			Log(name, new Dictionary<string, object> { { parameter, value } });
		}

		public static void Log(string name, Dictionary<string, object> parameters)
		{
			var copy = new Dictionary<string, object>(parameters ?? new Dictionary<string, object>());
			Events.Add(new Event { Name = name, Parameters = copy });
			Debug.Log("Analytics: " + name + (copy.Count == 0 ? "" : " {" + string.Join(",",
				copy.Select(p => p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture))) + "}"));
		}

		internal static void Reset() { Events.Clear(); }
	}

	public static class Leaderboards
	{
		public static List<long> Reported = new List<long>();

		public static void Report(long score)
		{
			Debug.Log("Leaderboards: report " + score.ToString(CultureInfo.InvariantCulture));
			Reported.Add(score);
		}

		internal static void Reset() { Reported.Clear(); }
	}
}
