// Stand-in for Easy Save's ES3File (the package cannot be had here), written from the callers (PersistedFile):
// a key/value file in Application.persistentDataPath, read by the constructor when it exists, kept in memory,
// written by Sync. Each value is stored as JSON with its type name ({"key": {"t": "System.Int64", "v": 5}}),
// so int, long, float, bool and string come back as saved in a new process.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using UnityEngine;

public class ES3File
{
	static readonly JsonSerializerOptions options = new JsonSerializerOptions {
		NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals, WriteIndented = true };

	readonly string _path;
	readonly Dictionary<string, object> _values = new Dictionary<string, object>();

	public ES3File(string fileName)
	{
		_path = Path.Combine(Application.persistentDataPath, fileName);
		if (!File.Exists(_path)) return;
		try
		{
			var root = JsonNode.Parse(File.ReadAllText(_path)).AsObject();
			foreach (var pair in root)
			{
				var type = Type.GetType((string)pair.Value["t"]);
				var v = pair.Value["v"];
				_values[pair.Key] = v == null || type == null ? null : v.Deserialize(type, options);
			}
		}
		catch (Exception e)
		{
			Debug.LogWarning("ES3File: could not read " + _path + ": " + e.Message);
		}
	}

	public T Load<T>(string key, T defaultValue)
	{
		object v;
		if (!_values.TryGetValue(key, out v)) return defaultValue;
		if (v is T) return (T)v;
		if (v == null) return default(T);
		var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
		return (T)Convert.ChangeType(v, target, CultureInfo.InvariantCulture);
	}

	public void Save<T>(string key, T value) { _values[key] = value; }

	public bool KeyExists(string key) { return _values.ContainsKey(key); }

	public void Sync()
	{
		var root = new JsonObject();
		foreach (var pair in _values)
		{
			var type = pair.Value == null ? typeof(object) : pair.Value.GetType();
			var name = Type.GetType(type.FullName) == type ? type.FullName : type.AssemblyQualifiedName;
			root[pair.Key] = new JsonObject {
				["t"] = name,
				["v"] = pair.Value == null ? null : JsonSerializer.SerializeToNode(pair.Value, type, options) };
		}
		var dir = Path.GetDirectoryName(_path);
		if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
		File.WriteAllText(_path, root.ToJsonString(options));
	}
}
