// Stand-in for Firebase Remote Config (a server-backed service that cannot be had here), written from the
// callers (RemoteConfigurator). The "server" is a file of `key=value` lines named by the environment variable
// FIREBASE_REMOTE_CONFIG_FILE: FetchAsync reads it (no variable or no file: a Failure for reason Error),
// ActivateFetched makes the fetched values active, GetValue returns the active value, else the default.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace Firebase.RemoteConfig
{
	public enum LastFetchStatus { Success, Failure, Pending }

	public enum FetchFailureReason { Throttled, Error }

	public class ConfigInfo
	{
		public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
		public FetchFailureReason LastFetchFailureReason { get; internal set; }
		/// <summary>
		/// This is never set in this stub, so it stays at DateTime's default, and no fetch here
		/// fails for reason Throttled.
		/// </summary>
		public DateTime ThrottledEndTime { get; }
	}

	public struct ConfigValue
	{
		readonly string _value;
		internal ConfigValue(string value) { _value = value ?? ""; }

		public string StringValue { get { return _value ?? ""; } }
		public long LongValue { get { return long.Parse(StringValue.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture); } }
		public double DoubleValue { get { return double.Parse(StringValue.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture); } }
		public bool BooleanValue
		{
			get
			{
				switch (StringValue.Trim().ToLowerInvariant())
				{
					case "true": case "1": case "yes": case "y": case "on": case "t": return true;
					case "false": case "0": case "no": case "n": case "off": case "f": case "": return false;
					default: throw new FormatException("Not a boolean: " + StringValue);
				}
			}
		}
	}

	public static class FirebaseRemoteConfig
	{
		const string FileVariable = "FIREBASE_REMOTE_CONFIG_FILE";

		static readonly object sync = new object();
		static Dictionary<string, string> defaults = new Dictionary<string, string>();
		static Dictionary<string, string> fetched;
		static Dictionary<string, string> active = new Dictionary<string, string>();
		static ConfigInfo info = new ConfigInfo();

		public static ConfigInfo Info { get { lock (sync) return info; } }

		public static void SetDefaults(IDictionary<string, object> values)
		{
			var d = new Dictionary<string, string>();
			foreach (var pair in values)
				d[pair.Key] = pair.Value is bool ? ((bool)pair.Value ? "true" : "false")
					: Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
			lock (sync) defaults = d;
		}

		/// <summary>
		/// ns is ignored in this stub, while Firebase looks the key up in the named namespace.
		/// </summary>
		public static ConfigValue GetValue(string key, string ns)
		{
			string v;
			lock (sync)
				if (!active.TryGetValue(key, out v) && !defaults.TryGetValue(key, out v)) v = "";
			return new ConfigValue(v);
		}

		/// <summary>
		/// cacheExpiration is ignored and the file is read on every call, unlike Firebase, which
		/// serves its cached values within that time.
		/// </summary>
		public static Task FetchAsync(TimeSpan cacheExpiration)
		{
			var file = Environment.GetEnvironmentVariable(FileVariable);
			var result = new ConfigInfo();
			Dictionary<string, string> values = null;
			if (string.IsNullOrEmpty(file) || !File.Exists(file))
			{
				result.LastFetchStatus = LastFetchStatus.Failure;
				result.LastFetchFailureReason = FetchFailureReason.Error;
			}
			else
			{
				values = new Dictionary<string, string>();
				foreach (var line in File.ReadAllLines(file))
				{
					int eq = line.IndexOf('=');
					if (eq > 0) values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
				}
				result.LastFetchStatus = LastFetchStatus.Success;
			}
			lock (sync)
			{
				info = result;
				if (values != null) fetched = values;
			}
			return Task.CompletedTask;
		}

		public static bool ActivateFetched()
		{
			lock (sync)
			{
				if (fetched == null) return false;
				active = fetched;
				fetched = null;
				return true;
			}
		}

		internal static void Reset()
		{
			lock (sync)
			{
				defaults = new Dictionary<string, string>();
				fetched = null;
				active = new Dictionary<string, string>();
				info = new ConfigInfo();
			}
		}
	}
}
