// Stand-in for UnityEngine's PlayerPrefs (Unity cannot be had here): int, float and string values kept in memory,
// read lazily from PlayerPrefs.json in Application.persistentDataPath and written there on Save (the host also
// saves on pause and quit), so that each value comes back with its type in the next process.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null) values = Read();
				return values;
			}
		}

		/// <summary>Forgets the values in memory; they are read from the file again on next use.</summary>
		internal static void Clear() { values = null; }

		// A value stored with another type reads as the default, as in Unity.
		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

		public static void SetInt(string key, int value) => Values[key] = value;
		public static void SetFloat(string key, float value) => Values[key] = value;
		public static void SetString(string key, string value) => Values[key] = value ?? "";

		public static bool HasKey(string key) => Values.ContainsKey(key);

		/// <summary>Writes {"int": {...}, "float": {...}, "string": {...}}.</summary>
		public static void Save()
		{
			if (values == null) return; // nothing read or changed
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			using var stream = File.Create(FilePath);
			using var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true });
			w.WriteStartObject();
			foreach (var section in new[] { "int", "float", "string" })
			{
				w.WriteStartObject(section);
				foreach (var kv in values)
					switch (kv.Value)
					{
						case int i when section == "int": w.WriteNumber(kv.Key, i); break;
						case float f when section == "float": w.WriteNumber(kv.Key, f); break;
						case string s when section == "string": w.WriteString(kv.Key, s); break;
					}
				w.WriteEndObject();
			}
			w.WriteEndObject();
		}

		static Dictionary<string, object> Read()
		{
			var result = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) return result;
			try
			{
				using var doc = JsonDocument.Parse(File.ReadAllText(FilePath));
				foreach (var section in doc.RootElement.EnumerateObject())
					foreach (var p in section.Value.EnumerateObject())
						result[p.Name] = section.Name switch
						{
							"int" => p.Value.GetInt32(),
							"float" => p.Value.GetSingle(),
							_ => (object)p.Value.GetString(),
						};
			}
			catch (JsonException e)
			{
				Debug.LogWarning("PlayerPrefs: " + FilePath + " is unreadable, starting empty: " + e.Message);
			}
			return result;
		}
	}
}
